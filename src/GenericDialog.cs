using System;

public class GenericDialog : DialogView
{
	public tk2dTextMesh Text;
	public tk2dUIItem OKButton;
	public tk2dUIItem CloseButton;

	private Action onOk;

	// showClose: also offer a close button that dismisses without calling onOk.
	public void Init(string text, Action onOk, bool showClose = false)
	{
		Text.text = text;
		this.onOk = onOk;
		CloseButton.gameObject.SetActive(showClose);
	}

	void Start()
	{
		OKButton.OnClick += () => CloseThen(onOk);
		CloseButton.OnClick += Close;
	}
}
