// Stand-in for HOTween v1 (Holoville): a sequence runs its tweens, intervals and callbacks one after the other.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class Sequence : ABSTweenComponent
	{
		List<ABSTweenComponent> items = new List<ABSTweenComponent>();
		int index;
		int done;

		public Sequence()
		{
		}

		public Sequence(SequenceParms p_parms)
		{
			loops = p_parms.loops;
		}

		public float Append(IHOTweenComponent p_twMember)
		{
			ABSTweenComponent c = (ABSTweenComponent)p_twMember;
			HOTween.Remove(c);
			c.inSequence = true;
			c.Rewind();
			items.Add(c);
			return duration += c.delay + c.duration;
		}

		public float AppendInterval(float p_duration)
		{
			return Append(new Tweener(null, p_duration, null, false));
		}

		public void AppendCallback(TweenDelegate.TweenCallback p_callback)
		{
			Tweener t = new Tweener(null, 0, null, false);
			t.onComplete = p_callback;
			Append(t);
		}

		internal override bool Advance(float dt)
		{
			while (index < items.Count)
			{
				if (!items[index].Advance(dt))
				{
					return false;
				}
				// Time left over when an item ends is dropped, so the next item starts on the
				// following frame; HOTween's sequences run on one timeline and carry that time
				// over.
				dt = 0;
				if (++index == items.Count && (loops < 0 || ++done < loops))
				{
					// A looping sequence whose tween lost its target stops.
					if (items.Exists(c => c.killed))
					{
						killed = true;
						return true;
					}
					index = 0;
					foreach (ABSTweenComponent c in items)
					{
						c.Rewind();
					}
					return false;
				}
			}
			isComplete = true;
			return true;
		}

		internal override void Rewind()
		{
			index = 0;
			done = 0;
			isComplete = false;
			foreach (ABSTweenComponent c in items)
			{
				c.Rewind();
			}
		}

		internal override int KillTarget(object target)
		{
			int n = 0;
			foreach (ABSTweenComponent c in items)
			{
				n += c.KillTarget(target);
			}
			return n;
		}
	}
}
