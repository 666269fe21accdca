// Stand-in for 2D Toolkit (tk2d) UI: buttons (pressed, released and clicked by the host), the UI manager, progress bars and scroll areas.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnDown;
	public event Action OnUp;
	public event Action OnClick;

	public void Press()
	{
		if (OnDown != null)
		{
			OnDown();
		}
	}

	public void Release()
	{
		if (OnUp != null)
		{
			OnUp();
		}
		if (OnClick != null)
		{
			OnClick();
		}
	}

	public void Click()
	{
		Press();
		Release();
	}
}

public class tk2dUIManager : MonoBehaviour
{
	public Camera UICamera { get; set; }

	public static tk2dUIManager Instance
	{
		get
		{
			tk2dUIManager m = (tk2dUIManager)FindObjectOfType(typeof(tk2dUIManager));
			return m != null ? m : new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
		}
	}
}

public class tk2dUIProgressBar : MonoBehaviour
{
	float value;

	public float Value
	{
		get { return value; }
		set { this.value = Mathf.Clamp01(value); }
	}
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	public Vector2 Absolutes;
	float value;

	public float ContentLength { get; set; }

	// Scroll position, 0 (start) to 1 (end).
	public float Value
	{
		get { return value; }
		set { this.value = Mathf.Clamp01(value); }
	}
}
