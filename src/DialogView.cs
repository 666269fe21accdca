using System;
using UnityEngine;

public class DialogView : MonoBehaviour
{
	internal DialogManager Manager;

	public virtual void Open()
	{
		gameObject.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
		Destroy(gameObject);
		if (Manager != null)
			Manager.Closed(this);
	}

	// Closes the dialog first (so a dialog queued by the handler opens at once), then calls the handler.
	protected void CloseThen(Action then)
	{
		Close();
		if (then != null)
			then();
	}
}
