// Stand-in for 2D Toolkit (tk2d) text meshes: the text and its look, with no mesh behind them.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	Color _color = Color.white;
	Color _color2 = Color.white;
	Vector3 _scale = Vector3.one;

	public string text { get; set; }
	public tk2dFontData font { get; set; }
	public bool useGradient { get; set; }

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public Color color2
	{
		get { return _color2; }
		set { _color2 = value; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; }
	}

	public void Commit()
	{
		// tk2d rebuilds the mesh here; the stand-in has none, the text is read as it is.
	}
}

public class tk2dFontData : MonoBehaviour
{
}
