// Stand-in for HOTween v1 (Holoville): tween settings, eases and the interface shared by tweeners and sequences.
using System.Collections.Generic;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear,
		EaseInQuad,
		EaseOutQuad,
		EaseOutBack,
		EaseOutBounce
	}

	public interface IHOTweenComponent
	{
	}

	public class TweenParms : ABSTweenComponentParms
	{
		internal List<ABSTweenPlugin> plugs = new List<ABSTweenPlugin>();
		internal float delay;
		internal EaseType easeType = EaseType.EaseOutQuad;
		internal bool speedBased;
		internal TweenDelegate.TweenCallback onComplete;

		public TweenParms Prop(string p_propName, ABSTweenPlugin p_plugin)
		{
			p_plugin.propName = p_propName;
			plugs.Add(p_plugin);
			return this;
		}

		public TweenParms Prop(string p_propName, object p_endVal)
		{
			return Prop(p_propName, p_endVal, false);
		}

		// Relative: the end value is added to the start value (rotations add their Euler angles).
		public TweenParms Prop(string p_propName, object p_endVal, bool p_isRelative)
		{
			return Prop(p_propName, new PlugValue(p_endVal, p_isRelative));
		}

		public TweenParms Delay(float p_delay)
		{
			delay = p_delay;
			return this;
		}

		public TweenParms Ease(EaseType p_easeType)
		{
			easeType = p_easeType;
			return this;
		}

		// The duration given to To/From becomes a speed: units per second.
		public TweenParms SpeedBased()
		{
			speedBased = true;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback p_function)
		{
			onComplete = p_function;
			return this;
		}
	}

	public class SequenceParms : ABSTweenComponentParms
	{
		internal int loops = 1;

		// -1 loops forever.
		public SequenceParms Loops(int p_loops)
		{
			loops = p_loops;
			return this;
		}
	}
}
