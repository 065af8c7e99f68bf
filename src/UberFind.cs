using UnityEngine;


/// <summary>
/// Finds a GameObject by name below a named root, at any depth.
/// </summary>
public class UberFind
{
	public static GameObject Find(string rootName, string childName)
	{
		GameObject root = GameObject.Find(rootName);
		return root == null ? null : Find(root.transform, childName);
	}
	
	private static GameObject Find(Transform parent, string childName)
	{
		for(int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			GameObject found = child.gameObject.name == childName ? child.gameObject : Find(child, childName);
			if(found != null)
			{
				return found;
			}
		}
		return null;
	}
}
