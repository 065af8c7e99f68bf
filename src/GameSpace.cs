using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// The map: its tiles, the units standing on it and the game tick that drives them. A tile is
/// TILE_SIZE world units square, and tile (0, 0) is centred on the world origin.
/// </summary>
public class GameSpace : MonoBehaviour
{
	public static GameSpace instance;
	
	public const int GAMESPACE_WIDTH = 128;
	public const int GAMESPACE_HEIGHT = 96;
	private const float TILE_SIZE = 8;
	
	/// <summary>
	/// The star system whose inhibitor this map holds; null when none.
	/// </summary>
	public static string systemGUIDToUninhibit;
	
	public static bool editMode;
	
	// One count a tile, indexed x + y * GAMESPACE_WIDTH.
	public int[] antiOrbitalMap;
	public int[] powerZoneMap;
	
	public List<UnitManager> units = new List<UnitManager>();
	public List<InhibitorManager> inhibitors = new List<InhibitorManager>();
	public List<MessageArtifactManager> messageArtifacts = new List<MessageArtifactManager>();
	
	public CommandCenterManager commandCenter;
	public Material vectorLineMaterial;
	
	public bool paused;
	
	public void Awake()
	{
		instance = this;
		
		this.antiOrbitalMap = new int[GAMESPACE_WIDTH * GAMESPACE_HEIGHT];
		this.powerZoneMap = new int[GAMESPACE_WIDTH * GAMESPACE_HEIGHT];
		this.commandCenter = this.GetComponent<CommandCenterManager>();
	}
	
	public static bool GetEditMode()
	{
		return editMode;
	}
	
	public int GetGameSpaceX(float worldX)
	{
		return (int)Mathf.Round(worldX / TILE_SIZE);
	}
	
	public int GetGameSpaceY(float worldY)
	{
		return (int)Mathf.Round(worldY / TILE_SIZE);
	}
	
	public float GetWorldX(int gameSpaceX)
	{
		return gameSpaceX * TILE_SIZE;
	}
	
	public float GetWorldY(int gameSpaceY)
	{
		return gameSpaceY * TILE_SIZE;
	}
	
	/// <summary>
	/// One game tick for every unit still standing, unless paused. A copy is walked because units
	/// destroy themselves during their tick.
	/// </summary>
	public void FixedUpdate()
	{
		if(this.paused)
		{
			return;
		}
		
		foreach(UnitManager unit in new List<UnitManager>(this.units))
		{
			if(!unit.destroyed)
			{
				unit.GameUpdate();
			}
		}
	}
}
