using UnityEngine;


/// <summary>
/// The player's command center: the orbital fire mode, and the creation of units and ghosts from
/// their prefabs.
/// </summary>
public class CommandCenterManager : MonoBehaviour
{
	public enum OrbitalFireMode
	{
		None,
		Targeting
	}
	
	public OrbitalFireMode orbitalFireMode;
	
	/// <summary>
	/// Instantiates the named prefab at the world position of tile (x, y) and places its unit there.
	/// </summary>
	public GameObject CreateUnit(string name, int x, int y, bool building)
	{
		Vector3 position = new Vector3(GameSpace.instance.GetWorldX(x), GameSpace.instance.GetWorldY(y), 0);
		GameObject unit = (GameObject)Instantiate(Resources.Load(name), position, Quaternion.identity);
		
		UnitManager unitManager = unit.GetComponent<UnitManager>();
		unitManager.gameSpaceX = x;
		unitManager.gameSpaceY = y;
		unitManager.isBuilding = building;
		
		return unit;
	}
	
	public GameObject CreateGhost(string name, UnitManager unit, bool b)
	{
		return (GameObject)Instantiate(Resources.Load(name), unit.transform.position, Quaternion.identity);
	}
}
