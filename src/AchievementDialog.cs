/*
 * Build rebuilds the trials list from config.Achievements. It destroys the rows of the previous
 * build, clones TrialPrefab once per trial under this object, names the clones Trial1, Trial2 and
 * so on, and ends with the locked message hidden. Rows of unlocked trials raise OnInfoClick with
 * their trial; the others raise OnLockedClick.
 */
using System;
using System.Collections.Generic;
using Engine;
using UnityEngine;

// The high-roller room's trials: a row a trial with its progress; an open trial's row shows its info, a locked one's the locked message.
public class AchievementDialog : MonoBehaviour
{
	public tk2dTextMesh Text;
	public tk2dUIItem LobbyButton;
	public tk2dUIItem RulesButton;
	public tk2dUIItem PlayButton;
	public tk2dUIItem TrialPrefab;
	public GameObject LockedDialog;
	public tk2dTextMesh LockedText;

	public event Action<Engine.Config.Achievement> OnInfoClick;
	public event Action OnLockedClick;

	private List<tk2dUIItem> rows = new List<tk2dUIItem>();

	public void Build(User user, GameConfig config)
	{
		Text.text = "Trials";
		foreach (tk2dUIItem row in rows)
			Destroy(row.gameObject);
		rows.Clear();
		for (int i = 0; i < config.Achievements.Count; i++)
		{
			Engine.Config.Achievement achievement = config.Achievements[i];
			bool unlocked = achievement.IsUnlocked(user, config);
			tk2dUIItem row = Instantiate(TrialPrefab);
			row.name = "Trial" + (i + 1);
			row.transform.SetParent(transform, false);
			// An unlocked trial at 1200 of 5000 reads "Name: 1,200 / 5,000" in an English culture;
			// "n0" uses the current culture's grouping and no decimals.
			row.GetComponent<tk2dTextMesh>().text = achievement.Name + ": " + (unlocked ? achievement.GetProgress(user).ToString("n0") + " / " + achievement.Goal.ToString("n0") : "locked");
			if (unlocked)
				row.OnClick += () => { if (OnInfoClick != null) OnInfoClick(achievement); };
			else
				row.OnClick += () => { if (OnLockedClick != null) OnLockedClick(); };
			rows.Add(row);
		}
		HideLockedDialog();
	}

	public void ShowLockedDialog(string text)
	{
		LockedText.text = text;
		LockedDialog.SetActive(true);
	}

	public void HideLockedDialog()
	{
		LockedDialog.SetActive(false);
	}
}
