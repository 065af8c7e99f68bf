// Stand-in for the vector line plug-in. It keeps each live line with its points and colour; there
// is no renderer here, so drawing shows nothing.
using System.Collections.Generic;
using UnityEngine;


public class VectorLine
{
	/// <summary>
	/// The lines not yet destroyed, as the plug-in keeps them for drawing.
	/// </summary>
	public static readonly List<VectorLine> lines = new List<VectorLine>();
	
	public string name;
	public bool active = true;
	public Vector3[] points3;
	public Color color;
	
	public VectorLine(string name, Vector3[] points, Color color, Material material, float width)
	{
		this.name = name;
		this.points3 = points;
		this.color = color;
		lines.Add(this);
	}
	
	public void SetColor(Color color)
	{
		this.color = color;
	}
	
	public void Draw3D()
	{
		// No renderer: the points and colour are what a frame would draw.
	}
	
	public static void Destroy(ref VectorLine line)
	{
		lines.Remove(line);
		line = null;
	}
}
