/// <summary>
/// Tells the player the game data could not be downloaded; OK only closes the dialog.
/// </summary>
public class NetworkIssuesDialog : DialogView
{
	public tk2dTextMesh Text;
	public tk2dUIItem OKButton;

	void Start()
	{
		Text.text = "We could not download the game data. Please check your connection and try again.";
		OKButton.OnClick += Close;
	}
}
