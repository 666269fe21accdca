// Stand-in for HOTween v1 (Holoville): a tweener moves fields or properties of one target to new values over time.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

namespace Holoville.HOTween
{
	public class Tweener : ABSTweenComponent
	{
		internal object target;
		internal bool speedBased;
		internal TweenDelegate.TweenCallback onComplete;
		List<ABSTweenPlugin> plugs = new List<ABSTweenPlugin>();
		bool started;

		public bool isFrom { get; internal set; }
		public float easeOvershootOrAmplitude { get; set; }
		public float easePeriod { get; set; }

		internal Tweener(object p_target, float p_duration, TweenParms p_parms, bool p_isFrom)
		{
			target = p_target;
			duration = p_duration;
			isFrom = p_isFrom;
			easeOvershootOrAmplitude = 1.70158f;
			if (p_parms != null)
			{
				plugs = p_parms.plugs;
				delay = p_parms.delay;
				speedBased = p_parms.speedBased;
				onComplete = p_parms.onComplete;
				foreach (ABSTweenPlugin p in plugs)
				{
					p.Bind(this, p_parms.easeType);
				}
			}
			if (isFrom)
			{
				Startup();
				Apply(0);
			}
		}

		void Startup()
		{
			started = true;
			float d = speedBased ? 0 : duration;
			foreach (ABSTweenPlugin p in plugs)
			{
				d = Math.Max(d, p.Startup());
			}
			duration = d;
		}

		void Apply(float t)
		{
			foreach (ABSTweenPlugin p in plugs)
			{
				p.Update(t);
			}
		}

		internal override bool Advance(float dt)
		{
			UnityEngine.Object o = target as UnityEngine.Object;
			if (killed || (object)o != null && o == null)
			{
				killed = true;
				return true;
			}
			elapsed += dt;
			if (elapsed < delay)
			{
				return false;
			}
			if (!started)
			{
				Startup();
			}
			Apply(Math.Min(elapsed - delay, duration));
			if (elapsed - delay < duration)
			{
				return false;
			}
			isComplete = true;
			if (onComplete != null)
			{
				onComplete();
			}
			return true;
		}

		internal override void Rewind()
		{
			elapsed = 0;
			isComplete = false;
		}

		internal override int KillTarget(object p_target)
		{
			if (killed || target != p_target)
			{
				return 0;
			}
			Kill();
			return 1;
		}

		internal static float Ease(EaseType e, float t, float b, float c, float d, float s)
		{
			if (d <= 0)
			{
				return b + c;
			}
			t /= d;
			// Only these eases are worked out here. Any other EaseType gets EaseOutBounce, where
			// HOTween gives each its own curve.
			switch (e)
			{
				case EaseType.Linear:
					return b + c * t;
				case EaseType.EaseInQuad:
					return b + c * t * t;
				case EaseType.EaseOutQuad:
					return b - c * t * (t - 2);
				case EaseType.EaseOutBack:
					t -= 1;
					return b + c * (t * t * ((s + 1) * t + s) + 1);
			}
			// EaseOutBounce
			if (t < 1 / 2.75f)
			{
				return b + c * 7.5625f * t * t;
			}
			if (t < 2 / 2.75f)
			{
				t -= 1.5f / 2.75f;
				return b + c * (7.5625f * t * t + 0.75f);
			}
			if (t < 2.5f / 2.75f)
			{
				t -= 2.25f / 2.75f;
				return b + c * (7.5625f * t * t + 0.9375f);
			}
			t -= 2.625f / 2.75f;
			return b + c * (7.5625f * t * t + 0.984375f);
		}
	}
}
