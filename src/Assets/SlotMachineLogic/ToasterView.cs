/*
 * Base toaster view that shows the config's title in its text mesh.
 */
using UnityEngine;

namespace Assets.SlotMachineLogic
{
	public class ToasterView : MonoBehaviour
	{
		public tk2dTextMesh Text;

		public virtual void Show(ToasterConfig config)
		{
			Text.text = config.Title;
		}
	}
}
