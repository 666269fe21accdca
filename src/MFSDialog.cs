/*
 * Offers to send a gift to the given friends. Populate sets the message and hides the send button
 * when the list is empty. Sending logs an FBGiftsSent event with the friend count before hiding
 * the dialog.
 */
using System.Collections.Generic;
using UnityEngine;

public class MFSDialog : MonoBehaviour
{
	public tk2dTextMesh Text;
	public tk2dUIItem SendButton;
	public tk2dUIItem CloseButton;

	private List<FBFriend> friends;

	public void Populate(List<FBFriend> friends)
	{
		this.friends = friends;
		SendButton.gameObject.SetActive(friends.Count > 0);
		Text.text = friends.Count > 0 ? "Send a free gift to your " + friends.Count + " friend(s)!" : "None of your friends play yet.";
	}

	void Start()
	{
		SendButton.OnClick += () =>
		{
			StatsManager.Instance.LogEvent("FBGiftsSent", new Dictionary<string, object> { { "count", friends.Count } });
			gameObject.SetActive(false);
		};
		CloseButton.OnClick += () => gameObject.SetActive(false);
	}
}
