// Stand-in for HOTween v1 (Holoville): the plugin base that reads and writes one tweened field or property.
using System;
using System.Reflection;
using UnityEngine;
using Holoville.HOTween.Core;

namespace Holoville.HOTween.Plugins
{
}

namespace Holoville.HOTween.Plugins.Core
{
	public abstract class ABSTweenPlugin
	{
		protected object _startVal;
		protected object _endVal;
		protected float _duration;
		protected TweenDelegate.EaseFunc ease;
		protected bool isRelative;
		protected Tweener tweenObj;
		internal string propName;
		EaseType? easeType;
		PropertyInfo propInfo;
		FieldInfo fieldInfo;

		protected ABSTweenPlugin(object p_endVal, bool p_isRelative)
		{
			_endVal = p_endVal;
			isRelative = p_isRelative;
		}

		protected ABSTweenPlugin(object p_endVal, EaseType p_easeType, bool p_isRelative) : this(p_endVal, p_isRelative)
		{
			easeType = p_easeType;
		}

		// The stand-in's AnimationCurve holds no keys: the tween's own ease is used.
		protected ABSTweenPlugin(object p_endVal, AnimationCurve p_easeAnimCurve, bool p_isRelative) : this(p_endVal, p_isRelative)
		{
		}

		protected abstract object startVal { get; set; }
		protected abstract object endVal { get; set; }
		protected abstract float GetSpeedBasedDuration(float p_speed);
		protected abstract void SetChangeVal();
		protected virtual void SetIncremental(int p_diffIncr) { }
		protected virtual void SetIncrementalRestart() { }
		protected abstract void DoUpdate(float p_totElapsed);

		internal Type ValueType
		{
			get { return propInfo != null ? propInfo.PropertyType : fieldInfo.FieldType; }
		}

		// Finds the field or property (public or not) on the target and picks the ease.
		internal void Bind(Tweener p_tweener, EaseType p_easeType)
		{
			tweenObj = p_tweener;
			_duration = p_tweener.duration;
			BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
			for (Type t = p_tweener.target.GetType(); t != null && propInfo == null && fieldInfo == null; t = t.BaseType)
			{
				propInfo = t.GetProperty(propName, flags);
				fieldInfo = propInfo == null ? t.GetField(propName, flags) : null;
			}
			if (propInfo == null && fieldInfo == null)
			{
				throw new MissingMemberException(p_tweener.target.GetType().Name, propName);
			}
			EaseType e = easeType ?? p_easeType;
			ease = (t, b, c, d, o, p) => Tweener.Ease(e, t, b, c, d, o);
		}

		// Takes the start and end values (swapped for From) and returns this plugin's duration.
		internal float Startup()
		{
			if (tweenObj.isFrom)
			{
				object given = _endVal;
				endVal = GetValue();
				startVal = given;
			}
			else
			{
				endVal = _endVal;
				startVal = GetValue();
			}
			SetChangeVal();
			if (tweenObj.speedBased)
			{
				_duration = GetSpeedBasedDuration(tweenObj.duration);
			}
			return _duration;
		}

		internal void Update(float p_totElapsed)
		{
			if (p_totElapsed < _duration || isRelative && !tweenObj.isFrom)
			{
				DoUpdate(Math.Min(p_totElapsed, _duration));
			}
			else
			{
				// Exact end value (the ease works in floats).
				SetValue(_endVal);
			}
		}

		protected virtual void SetValue(object p_value)
		{
			Type type = ValueType;
			if (p_value is IConvertible && !type.IsInstanceOfType(p_value))
			{
				p_value = Convert.ChangeType(p_value, type);
			}
			if (propInfo != null)
			{
				propInfo.SetValue(tweenObj.target, p_value, null);
			}
			else
			{
				fieldInfo.SetValue(tweenObj.target, p_value);
			}
		}

		protected virtual object GetValue()
		{
			return propInfo != null ? propInfo.GetValue(tweenObj.target, null) : fieldInfo.GetValue(tweenObj.target);
		}
	}

	// The built-in plugin: float, int, double, Vector3 and Quaternion (tweened as Euler angles) values.
	internal class PlugValue : ABSTweenPlugin
	{
		float[] start;
		float[] end;
		float[] change;

		internal PlugValue(object p_endVal, bool p_isRelative) : base(p_endVal, p_isRelative)
		{
		}

		protected override object startVal
		{
			get { return _startVal; }
			set
			{
				_startVal = value;
				start = tweenObj.isFrom && isRelative ? Add(end, Floats(value), 1) : Floats(value);
			}
		}

		protected override object endVal
		{
			get { return _endVal; }
			set
			{
				_endVal = value;
				end = Floats(value);
			}
		}

		protected override float GetSpeedBasedDuration(float p_speed)
		{
			float sum = 0;
			foreach (float v in change)
			{
				sum += v * v;
			}
			return (float)Math.Sqrt(sum) / p_speed;
		}

		protected override void SetChangeVal()
		{
			// Rotations use end minus start Euler angles as they are, so turning from 350 to 10
			// degrees moves -340 degrees; HOTween's own quaternion plugin takes the shortest way
			// (+20) unless Beyond360 is set.
			change = isRelative && !tweenObj.isFrom ? end : Add(end, start, -1);
		}

		protected override void DoUpdate(float p_totElapsed)
		{
			float[] v = new float[start.Length];
			for (int i = 0; i < v.Length; i++)
			{
				v[i] = ease(p_totElapsed, start[i], change[i], _duration, tweenObj.easeOvershootOrAmplitude, tweenObj.easePeriod);
			}
			Type type = ValueType;
			if (type == typeof(Vector3))
			{
				SetValue(new Vector3(v[0], v[1], v[2]));
			}
			else if (type == typeof(Quaternion))
			{
				SetValue(Quaternion.Euler(new Vector3(v[0], v[1], v[2])));
			}
			else
			{
				SetValue(v[0]);
			}
		}

		static float[] Floats(object o)
		{
			if (o is Quaternion)
			{
				o = ((Quaternion)o).eulerAngles;
			}
			if (o is Vector3)
			{
				Vector3 v = (Vector3)o;
				return new float[] { v.x, v.y, v.z };
			}
			// Any value that is not a number, Vector3 or Quaternion, such as a Color or Vector2
			// that HOTween tweens with its own plugins, makes Convert.ToSingle throw here.
			return new float[] { Convert.ToSingle(o) };
		}

		static float[] Add(float[] a, float[] b, float k)
		{
			float[] r = new float[a.Length];
			for (int i = 0; i < r.Length; i++)
			{
				r[i] = a[i] + b[i] * k;
			}
			return r;
		}
	}
}
