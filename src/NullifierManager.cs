using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Finds the enemy structures that a nullifier at a tile takes down.
/// </summary>
public class NullifierManager
{
	/// <summary>
	/// The enemy structures that the map holds within range tiles of (x, y) on both axes; null when
	/// there are none.
	/// </summary>
	public static List<UnitManager> GetNullifierTargets(int x, int y, int range)
	{
		List<UnitManager> targets = new List<UnitManager>();
		foreach(InhibitorManager inhibitor in GameSpace.instance.inhibitors)
		{
			if(Mathf.Abs(inhibitor.gameSpaceX - x) <= range && Mathf.Abs(inhibitor.gameSpaceY - y) <= range)
			{
				targets.Add(inhibitor);
			}
		}
		return targets.Count > 0 ? targets : null;
	}
}
