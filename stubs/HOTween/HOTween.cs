// Stand-in for HOTween v1 (Holoville): the tween driver, a MonoBehaviour that advances every running tween each frame.
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class HOTween : MonoBehaviour
	{
		static HOTween driver;
		static List<ABSTweenComponent> running = new List<ABSTweenComponent>();

		public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
		{
			Tweener t = new Tweener(p_target, p_duration, p_parms, false);
			t.Play();
			return t;
		}

		// The property jumps to the given values now and tweens back to its current ones.
		public static Tweener From(object p_target, float p_duration, TweenParms p_parms)
		{
			Tweener t = new Tweener(p_target, p_duration, p_parms, true);
			t.Play();
			return t;
		}

		public static int Kill()
		{
			int n = running.FindAll(c => !c.killed).Count;
			foreach (ABSTweenComponent c in running)
			{
				c.Kill();
			}
			running.Clear();
			return n;
		}

		public static int Kill(object p_target)
		{
			int n = 0;
			foreach (ABSTweenComponent c in running.ToArray())
			{
				n += c.KillTarget(p_target);
			}
			return n;
		}

		internal static void Add(ABSTweenComponent c)
		{
			if (driver == null)
			{
				driver = new GameObject("HOTween").AddComponent<HOTween>();
				DontDestroyOnLoad(driver.gameObject);
			}
			if (!running.Contains(c))
			{
				running.Add(c);
			}
		}

		internal static void Remove(ABSTweenComponent c)
		{
			running.Remove(c);
		}

		void Update()
		{
			foreach (ABSTweenComponent c in running.ToArray())
			{
				if (c.killed || c.isComplete || c.Advance(Time.deltaTime))
				{
					running.Remove(c);
				}
			}
		}

		void OnDestroy()
		{
			if (ReferenceEquals(driver, this))
			{
				running.Clear();
				driver = null;
			}
		}
	}
}
