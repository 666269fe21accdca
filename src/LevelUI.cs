/*
 * Displays a level number and progress bar from an experience value. Setting Exp looks up the
 * level in GameConfig, and StartAnimation tweens Exp through HOTween so the display updates at
 * each step.
 */
using Engine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

// The player's level and progress to the next one, from the experience.
public class LevelUI : MonoBehaviour
{
	public tk2dTextMesh LevelText;
	public tk2dUIProgressBar ProgressBar;
	public GameObject Diamonds;
	double exp;

	public double Exp
	{
		get { return exp; }
		set
		{
			exp = value;
			Level level = GameConfig.Instance.GetLevelForExp(exp);
			Level next = GameConfig.Instance.Levels.Find(l => l.LevelNum == level.LevelNum + 1);
			LevelText.text = "Level " + level.LevelNum;
			// Progress is the share of the way between this level's requirement and the next
			// level's. For example, 150 exp between 100 and 300 gives 0.25. With no next level,
			// the bar is full.
			ProgressBar.Value = next == null ? 1f : (float)((exp - level.ExpRequired) / (next.ExpRequired - level.ExpRequired));
		}
	}

	public void StartAnimation(double exp, float time)
	{
		ClearAnimations();
		HOTween.To(this, time, new TweenParms().Prop("Exp", new PlugDouble(exp)));
	}

	public void ClearAnimations()
	{
		HOTween.Kill(this);
	}
}
