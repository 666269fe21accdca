/*
 * Shows how many valid multi-promo offers there are, with singular wording for one, and destroys
 * itself when closed.
 */
using Engine.MultiPromo;
using UnityEngine;

public class MultiPromoDialog : MonoBehaviour
{
	public tk2dTextMesh Text;
	public tk2dUIItem CloseButton;

	void Start()
	{
		int count = MultiPromoConfig.Instance.ValidMultiPromo.Entries.Count;
		Text.text = count == 1 ? "1 new offer for you!" : count + " new offers for you!";
		CloseButton.OnClick += () => Destroy(gameObject);
	}
}
