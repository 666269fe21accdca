// Stand-in for 2D Toolkit (tk2d) text meshes: the text and its look, with no mesh behind them.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public string text { get; set; }
	public tk2dFontData font { get; set; }
	public bool useGradient { get; set; }
	public Color color { get; set; } = Color.white;
	public Color color2 { get; set; } = Color.white;
	public Vector3 scale { get; set; } = Vector3.one;

	public void Commit()
	{
		// tk2d rebuilds the mesh here; the stand-in has none, the text is read as it is.
	}
}

public class tk2dFontData : MonoBehaviour
{
}
