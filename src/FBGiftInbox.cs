/*
 * Drives a panel of Facebook gift requests. Populate stores the pending requests, the friend list
 * and two callbacks, then Refresh shows the count and the sender of the first request. Opening
 * always takes the head of the list, deletes that request through FacebookManager, adds
 * GiftCredits to the user, saves, and reports the request and how many remain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FBGiftInbox : MonoBehaviour
{
	public tk2dTextMesh Text;
	public tk2dUIItem OpenButton;
	public tk2dUIItem SendButton;
	public tk2dUIItem CloseButton;
	public double GiftCredits = 1000;

	private List<FBRequest> requests;
	private List<FBFriend> friends;
	private Action onSendGifts;
	private Action<FBRequest, int> onGiftOpened;

	public void Populate(List<FBRequest> requests, List<FBFriend> friends, Action onSendGifts, Action<FBRequest, int> onGiftOpened)
	{
		this.requests = requests;
		this.friends = friends;
		this.onSendGifts = onSendGifts;
		this.onGiftOpened = onGiftOpened;
		Refresh();
	}

	void Start()
	{
		OpenButton.OnClick += OpenGift;
		SendButton.OnClick += () =>
		{
			gameObject.SetActive(false);
			onSendGifts();
		};
		CloseButton.OnClick += () => gameObject.SetActive(false);
	}

	private void Refresh()
	{
		// The open button only shows while requests remain, because OpenGift reads requests[0].
		OpenButton.gameObject.SetActive(requests.Count > 0);
		if (requests.Count == 0)
		{
			Text.text = "No more gifts. Send some to your friends!";
			return;
		}
		FBFriend from = friends.Find(f => f.Id == requests[0].FromId);
		Text.text = requests.Count + " gift(s) waiting. Next from " + (from != null ? from.Name : "a friend") + ": " + Util.CreditFormat(GiftCredits) + " credits";
	}

	// Opening a gift grants its credits and uses up the request.
	private void OpenGift()
	{
		FBRequest request = requests[0];
		requests.RemoveAt(0);
		FacebookManager.Instance.DeleteRequest(request);
		UserManager.Instance.User.Credits += GiftCredits;
		UserManager.Instance.Save();
		Refresh();
		// This runs after the removal, so the count excludes the opened gift: with 3 waiting, it
		// gets 2.
		onGiftOpened(request, requests.Count);
	}
}
