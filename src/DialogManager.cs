/*
 * Shows dialogs one at a time under the UI's dialog layer. CreateDialog instantiates the
 * "Dialogs/<name>" resource inactive and ties it to this manager; Queue appends a dialog, marks it
 * modal when asked, and opens it at once if none is open. DialogView.Close reports back through
 * Closed, which drops the dialog from both lists, switches the modal background off when the open
 * dialog was modal, and opens the next in order.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogManager
{
	private UILogic ui;
	private DialogView open;
	private List<DialogView> queued = new List<DialogView>();
	private List<DialogView> modal = new List<DialogView>();

	public DialogManager(UILogic ui)
	{
		this.ui = ui;
	}

	public T CreateDialog<T>(string name) where T : DialogView
	{
		GameObject go = Object.Instantiate(Resources.Load("Dialogs/" + name) as GameObject);
		go.transform.parent = ui.DialogLayer.transform;
		go.SetActive(false);
		T dialog = go.GetComponent<T>();
		dialog.Manager = this;
		return dialog;
	}

	// showModal: the UI's modal background stays up while the dialog is open.
	public void Queue(DialogView dialog, bool showModal = true)
	{
		dialog.Manager = this;
		queued.Add(dialog);
		if (showModal)
			modal.Add(dialog);
		if (open == null)
			OpenNext();
	}

	public List<DialogView> GetCurrentDialogs()
	{
		List<DialogView> all = new List<DialogView>();
		if (open != null)
			all.Add(open);
		all.AddRange(queued);
		return all;
	}

	internal void Closed(DialogView dialog)
	{
		queued.Remove(dialog);
		bool wasModal = modal.Remove(dialog);
		// A dialog closed while still waiting only leaves the queue; the open dialog and the modal
		// state stay untouched.
		if (dialog != open)
			return;
		open = null;
		if (wasModal)
			ui.Modal = ModalMode.Off;
		OpenNext();
		// completed quests wait for the open dialogs (after a quest's own dialog UILogic pumps them itself)
		if (open == null && !(dialog is QuestCompleteDialog))
			ui.PumpQuestCompletionDialogQueue();
	}

	private void OpenNext()
	{
		if (queued.Count == 0)
			return;
		open = queued[0];
		queued.RemoveAt(0);
		if (modal.Contains(open))
			ui.Modal = ModalMode.Dialog;
		open.Open();
	}
}
