/*
 * Tweens a double value by keeping typed copies of the start and end values beside the base-class
 * object values and working out a change amount from them. Each update sets the start plus that
 * change scaled by the eased progress. Relative and "from" tweens change how the start and the
 * change are derived, and incremental loops move the start by whole multiples of the change.
 */
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Engine;
using UnityEngine;

namespace Holoville.HOTween.Plugins.Core
{
	/// <summary>
	/// Tweens a double type.
	/// </summary>
	public class PlugDouble : ABSTweenPlugin
	{		
		#region Constructors

		public PlugDouble(double p_endVal) : base(p_endVal, false) {}
		public PlugDouble(double p_endVal, EaseType p_easeType) : base(p_endVal, p_easeType, false) {}
		public PlugDouble(double p_endVal, bool p_isRelative) : base(p_endVal, p_isRelative) {}
		public PlugDouble(double p_endVal, EaseType p_easeType, bool p_isRelative) : base(p_endVal, p_easeType, p_isRelative) {}
		public PlugDouble(double p_endVal, AnimationCurve p_easeAnimCurve, bool p_isRelative) : base(p_endVal, p_easeAnimCurve, p_isRelative) {}

		#endregion

		#region Fields

		double typedStartVal;
		double typedEndVal;
		double changeVal;

		/// <summary>
		/// Types supported by this plugin as properties target (originalValue/startupValue)
		/// </summary>
		internal static Type[] validPropTypes = new Type[] { typeof(double), typeof(int) };
		/// <summary>
		/// Types supported by this plugin as <see cref="endValue"/>/<see cref="TweenParms.endValue(object)"/>)
		/// </summary>
		internal static Type[] validValueTypes = new Type[] { typeof(double) };
		
		#endregion
        
		#region ABSTweenPlugin Members
		
		protected override object startVal
		{
			get { return _startVal; }
			set
			{
				if (tweenObj.isFrom && isRelative) {
					// For a relative "from" tween the given value is an offset from the end: an
					// end of 10 and a value of 5 give a start of 15.
					_startVal = typedStartVal = typedEndVal + Convert.ToDouble(value);
				} else {
					_startVal = typedStartVal = Convert.ToDouble(value);
				}
			}
		}
		
		protected override object endVal
		{
			get { return _endVal; }
			set
			{
				_endVal = typedEndVal = Convert.ToDouble(value);
			}
		}
		
		protected override float GetSpeedBasedDuration(float p_speed)
		{
			// The duration is the change divided by the speed, made positive so that a falling
			// tween still gets a positive time: a change of -6 at speed 2 gives 3.
			float tDuration = (float)changeVal / p_speed;
			if (tDuration < 0)
				tDuration = -tDuration;
			return tDuration;
		}
		
		protected override void SetChangeVal()
		{
			// A relative forward tween uses the end value itself as the change; otherwise the
			// change is end minus start, so a start of 2 and an end of 8 give 6.
			if (isRelative && !tweenObj.isFrom) {
				changeVal = typedEndVal;
			} else {
				changeVal = typedEndVal - typedStartVal;
			}
		}

		protected override void SetIncremental(int p_diffIncr)
		{
			// Each counted increment moves the start by one full change, so two increments with a
			// change of 6 add 12.
			typedStartVal += (changeVal * p_diffIncr);
		}

		protected override void SetIncrementalRestart()
		{
			double prevStartValue = typedStartVal;
			// This assignment goes through the startVal setter, which also updates typedStartVal
			// before the difference is taken.
			startVal = GetValue();
			double diffWithPrevious = typedStartVal - prevStartValue;
			typedEndVal = typedStartVal + diffWithPrevious;
		}

		protected override void DoUpdate(float p_totElapsed)
		{	
			// Calling the ease with begin 0 and change 1 yields a progress fraction, which is then
			// scaled by changeVal and added to the start.
			SetValue(typedStartVal + changeVal * ease(p_totElapsed, 0, 1, _duration, tweenObj.easeOvershootOrAmplitude, tweenObj.easePeriod));
		}

		#endregion
	}
	
}
