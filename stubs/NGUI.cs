// Stand-in for the NGUI user interface plug-in: the label widget and the UI camera's hovered
// object. Nothing is drawn here.
using UnityEngine;


public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		Center
	}
	
	public Pivot pivot;
}

public class UILabel : UIWidget
{
	public string text;
}

public class UICamera : MonoBehaviour
{
	/// <summary>
	/// The UI object under the pointer, or null; set by the host.
	/// </summary>
	public static GameObject hoveredObject;
}
