using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The game keeps its state in statics, as the engine does, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]


/// <summary>
/// Each test starts from a new scene built as the example builds it: the camera, the GameSpace
/// with its command center, the dialog panel, and the aircraft and dialog prefabs.
/// </summary>
public abstract class SceneTest
{
	protected readonly GameSpace gameSpace;
	protected readonly GameObject dialogPrefab;
	
	protected SceneTest()
	{
		GameObject.scene.Clear();
		Resources.assets.Clear();
		VectorLine.lines.Clear();
		AudioController.played.Clear();
		BuildHandlers.buildLabels.Clear();
		InhibitedManager.inhibited.Clear();
		CW3SteamAchievements.instance = new CW3SteamAchievements();
		Input.mousePosition = new Vector3(-1000, -1000, 0);
		UICamera.hoveredObject = null;
		MessageDialogManager.messageDialogManagerShowing = false;
		GameSpace.systemGUIDToUninhibit = null;
		GameSpace.editMode = false;
		SectorManager.ID = 0;
		UnitSettings.unitData.Clear();
		UnitSettings.Init();
		
		new GameObject("Main Camera").AddComponent<Camera>();
		GameObject gameSpaceObject = new GameObject("GameSpace");
		gameSpaceObject.AddComponent<CommandCenterManager>();
		this.gameSpace = gameSpaceObject.AddComponent<GameSpace>();
		new GameObject("MessageDialogPanel").transform.parent = new GameObject("UI Root (2D)").transform;
		
		GameObject aircraft = new GameObject(UnitSettings.UNIT_STRAFER);
		aircraft.active = false;
		aircraft.AddComponent<FlyManager>();
		Resources.assets[UnitSettings.UNIT_STRAFER] = aircraft;
		this.dialogPrefab = new GameObject("MessageDialog");
		this.dialogPrefab.active = false;
		this.dialogPrefab.AddComponent<MessageDialogManager>();
		this.dialogPrefab.AddComponent<UILabel>();
	}
	
	protected T Place<T>(GameObject unit, int x, int y) where T : UnitManager, new()
	{
		unit.transform.position = this.World(x, y);
		T unitManager = unit.AddComponent<T>();
		unitManager.gameSpaceX = x;
		unitManager.gameSpaceY = y;
		return unitManager;
	}
	
	protected Vector3 World(int x, int y)
	{
		return new Vector3(this.gameSpace.GetWorldX(x), this.gameSpace.GetWorldY(y), 0);
	}
	
	protected void MouseAt(int x, int y)
	{
		Input.mousePosition = this.World(x, y);
	}
	
	protected static void Frames(int count)
	{
		for(int i = 0; i < count; i++)
		{
			GameObject.RunFrame();
		}
	}
	
	protected static List<GameObject> Named(string name)
	{
		return GameObject.scene.FindAll(gameObject => gameObject.name == name);
	}
}
