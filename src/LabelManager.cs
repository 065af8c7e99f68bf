using UnityEngine;


/// <summary>
/// Makes the text labels that units show beside themselves.
/// </summary>
public class LabelManager
{
	public static UILabel GetLabel(Transform parent, string text, Vector3 offset, bool enabled, UIWidget.Pivot pivot)
	{
		GameObject labelObject = new GameObject("Label");
		labelObject.transform.parent = parent;
		labelObject.transform.localPosition = offset;
		
		UILabel label = labelObject.AddComponent<UILabel>();
		label.text = text;
		label.enabled = enabled;
		label.pivot = pivot;
		
		return label;
	}
}
