public class WatchToEarnDialog : DialogView
{
	public tk2dTextMesh Text;
	public tk2dUIItem WatchButton;
	public tk2dUIItem CloseButton;

	// userInitiated: opened from a watch button rather than offered by the game.
	public void Init(string source, bool userInitiated = false)
	{
		bool ready = AdManager.Instance.HasFullScreenAdReady;
		Text.text = ready ? "Watch a short video to earn free credits!" : "No video is available right now. Please try again later.";
		WatchButton.gameObject.SetActive(ready);
		AdManager.Instance.LogEvent(userInitiated ? "watchToEarnClick" : "watchToEarnImpression", source);
	}

	void Start()
	{
		// the ad network answers through AdManager.OnCreditsRedeemed
		WatchButton.OnClick += () => CloseThen(() => AdManager.Instance.TriggerAdHook("watch_to_earn"));
		CloseButton.OnClick += Close;
	}
}
