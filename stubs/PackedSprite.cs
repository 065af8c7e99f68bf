// Stand-in for the sprite package's PackedSprite. Nothing is drawn here; the sprite keeps the
// size and colour that it was given.
using UnityEngine;


public class PackedSprite : MonoBehaviour
{
	public float width;
	public float height;
	public Color color = new Color(1, 1, 1, 1);
	
	public void SetSize(float width, float height)
	{
		this.width = width;
		this.height = height;
	}
	
	public void SetColor(Color color)
	{
		this.color = color;
	}
}
