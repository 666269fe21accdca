// Stand-in for HOTween v1 (Holoville): the base of tweeners and sequences, and the delegate types.
using System.Collections;

namespace Holoville.HOTween.Core
{
	public abstract class ABSTweenComponent : IHOTweenComponent
	{
		internal float delay;
		internal float duration;
		internal float elapsed;
		internal int loops = 1;
		internal bool killed;
		internal bool inSequence;

		public bool isComplete { get; internal set; }

		public void Kill()
		{
			killed = true;
		}

		public void Play()
		{
			if (!killed && !isComplete && !inSequence)
			{
				HOTween.Add(this);
			}
		}

		// Jumps to the end (one pass for a looping sequence) and fires the callbacks on the way.
		public void Complete()
		{
			if (!killed && !isComplete)
			{
				loops = 0;
				Advance(float.PositiveInfinity);
			}
		}

		public IEnumerator WaitForCompletion()
		{
			while (!isComplete && !killed)
			{
				yield return null;
			}
		}

		// Advances by dt seconds; true when done (complete or killed).
		internal abstract bool Advance(float dt);

		internal abstract void Rewind();

		internal abstract int KillTarget(object target);
	}

	public abstract class ABSTweenComponentParms
	{
	}

	public static class TweenDelegate
	{
		public delegate void TweenCallback();

		public delegate float EaseFunc(float elapsed, float startValue, float changeValue, float duration, float overshootOrAmplitude, float period);
	}
}
