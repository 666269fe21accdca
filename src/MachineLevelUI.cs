using UnityEngine;

// The level display of a machine of the full lobby, with the machine's rarity.
public class MachineLevelUI : LevelUI
{
	public tk2dTextMesh RarityText;
	int rarity;

	public int Rarity
	{
		get { return rarity; }
		set
		{
			rarity = value;
			RarityText.text = "Rarity " + value;
		}
	}
}
