/*
 * Settings for one toaster: its title, its slide from StartPosition to EndPosition, and how long
 * it stays, four seconds unless changed or IgnoreDuration is set.
 */
using System;
using UnityEngine;

namespace Assets.SlotMachineLogic
{
	public class ToasterConfig
	{
		public string Title { get; set; }
		public bool IgnoreDuration { get; set; }
		public TimeSpan Duration { get; set; }
		public Vector3 StartPosition { get; set; }
		public Vector3 EndPosition { get; set; }
		public ToasterView ToasterPrefabOverride { get; set; }

		public ToasterConfig()
		{
			Duration = TimeSpan.FromSeconds(4);
		}
	}
}
