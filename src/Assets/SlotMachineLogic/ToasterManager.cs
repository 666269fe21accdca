/*
 * Shows queued toasters one at a time. Queue appends a config, and when nothing is showing
 * ShowNext takes the first one, instantiates the config's override prefab or the manager's own,
 * and tweens it in over half a second. Update is not called by Unity here, since this class is no
 * MonoBehaviour, so its owner must call it each frame; it hides the current toaster once its
 * Duration has passed. Hide destroys the view and shows the next.
 */
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

namespace Assets.SlotMachineLogic
{
	public class ToasterManager
	{
		private ToasterView prefab;
		private List<ToasterConfig> queue = new List<ToasterConfig>();
		private ToasterConfig current;
		private ToasterView view;
		private float shownAt;

		public ToasterManager(ToasterView prefab)
		{
			this.prefab = prefab;
		}

		public void Queue(ToasterConfig config)
		{
			queue.Add(config);
			if (current == null)
				ShowNext();
		}

		public void Update()
		{
			if (current != null && !current.IgnoreDuration && Time.time - shownAt >= current.Duration.TotalSeconds)
				Hide();
		}

		public void DismissToaster(ToasterConfig config)
		{
			// A config still waiting in the queue is simply removed and never shown.
			if (config == current)
				Hide();
			else
				queue.Remove(config);
		}

		private void Hide()
		{
			if (view != null)
				Object.Destroy(view.gameObject);
			current = null;
			ShowNext();
		}

		private void ShowNext()
		{
			if (queue.Count == 0)
				return;
			current = queue[0];
			queue.RemoveAt(0);
			view = Object.Instantiate(current.ToasterPrefabOverride != null ? current.ToasterPrefabOverride : prefab);
			// the manager lives as long as the UI, across scenes; so does its toaster
			Object.DontDestroyOnLoad(view.gameObject);
			view.Show(current);
			view.transform.localPosition = current.StartPosition;
			HOTween.To(view.transform, 0.5f, new TweenParms().Prop("localPosition", current.EndPosition).Ease(EaseType.EaseOutBack));
			shownAt = Time.time;
		}
	}
}
