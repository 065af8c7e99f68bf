using UnityEngine;


/// <summary>
/// Shows the visual effects: explosions, trails and the like.
/// </summary>
public class EffectManager
{
	public static GameObject GetEffect(string name, Vector3 position, Vector3 scale, float fade)
	{
		GameObject effect = (GameObject)Object.Instantiate(Resources.Load(name), position, Quaternion.identity);
		effect.transform.localScale = scale;
		return effect;
	}
}
