/*
 * Builds a small scene, places an inhibitor, a strafe drone pad, a message artifact and a command
 * node on map tiles, then runs frames and prints what happened. The first RunFrame starts every
 * behaviour, so units join GameSpace.units before the pad gets its route and the artifact its
 * node. The units are saved to XML before the run of up to 200 frames and printed afterwards.
 */
using System;
using System.Linq;
using System.Xml;
using UnityEngine;


/// <summary>
/// The start. It does the engine's part: it builds the scene, hands in the prefabs that the editor
/// would hold, places an inhibitor, a strafe drone pad and a message artifact, runs frames, and
/// prints what the units did.
/// </summary>
public class Program
{
	public static void Main()
	{
		UnitSettings.Init();
		
		new GameObject("Main Camera").AddComponent<Camera>();
		GameObject gameSpaceObject = new GameObject("GameSpace");
		// The command center goes on before GameSpace because GameSpace.Awake runs inside
		// AddComponent and looks it up at once.
		gameSpaceObject.AddComponent<CommandCenterManager>();
		GameSpace gameSpace = gameSpaceObject.AddComponent<GameSpace>();
		GameObject uiRoot = new GameObject("UI Root (2D)");
		new GameObject("MessageDialogPanel").transform.parent = uiRoot.transform;
		
		// Prefabs are inactive, so they stay out of the frames; their clones come out the same.
		GameObject aircraft = new GameObject(UnitSettings.UNIT_STRAFER);
		aircraft.active = false;
		aircraft.AddComponent<FlyManager>();
		// Registered under the strafer name so that Resources.Load returns this prefab with its
		// FlyManager, not a blank placeholder without one.
		Resources.assets[UnitSettings.UNIT_STRAFER] = aircraft;
		GameObject dialog = new GameObject("MessageDialog");
		dialog.active = false;
		dialog.AddComponent<MessageDialogManager>();
		dialog.AddComponent<UILabel>();
		
		GameObject inhibitorObject = new GameObject("Inhibitor");
		ProducerManager producer = inhibitorObject.AddComponent<ProducerManager>();
		producer.productionBaseAmt = 2500000;
		producer.productionInterval = 45;
		GameObject field = new GameObject("AEField");
		field.AddComponent<Renderer>();
		field.AddComponent<PackedSprite>();
		field.transform.parent = inhibitorObject.transform;
		InhibitorManager inhibitor = Place<InhibitorManager>(gameSpace, inhibitorObject, 20, 20);
		inhibitor.RANGE = 3;
		
		LandingPadManager pad = Place<StrafeDroneLandingPadManager>(gameSpace, new GameObject(UnitSettings.UNIT_STRAFERPAD), 40, 20);
		MessageArtifactManager artifact = Place<MessageArtifactManager>(gameSpace, new GameObject("MessageArtifact"), 60, 40);
		UnitManager commandNode = Place<UnitManager>(gameSpace, new GameObject(UnitSettings.UNIT_COMMANDNODE), 50, 30);
		artifact.messageDialogPrefab = dialog;
		
		// Runs Start on each new behaviour, which adds the units to GameSpace.units, then gives
		// them their first tick.
		GameObject.RunFrame();
		pad.BuildComplete();
		artifact.mdm.messages = new string[] { "We were here.", "Look to the stars." };
		
		// The mouse over the inhibitor, a route for the pad, and the artifact joins the network.
		Input.mousePosition = inhibitorObject.transform.position;
		pad.SetStart(44, 20);
		pad.SetFinish(44, 28);
		artifact.primaryCommandNode = commandNode;
		GameObject.RunFrame();
		
		// Counts the tiles whose anti-orbital count is above zero.
		Console.WriteLine("Tiles the field blocks: " + gameSpace.antiOrbitalMap.Count(count => count > 0));
		for(int i = 0; i < inhibitorObject.transform.childCount; i++)
		{
			UILabel label = inhibitorObject.transform.GetChild(i).GetComponent<UILabel>();
			if(label != null)
			{
				Console.WriteLine("Inhibitor label: " + label.text + (label.enabled ? " (shown)" : " (hidden)"));
			}
		}
		FlyManager fly = pad.flyingUnit.GetComponent<FlyManager>();
		Console.WriteLine("Aircraft: " + fly.currentState + ", sounds played: " + string.Join(", ", AudioController.played));
		
		XmlDocument doc = new XmlDocument();
		// With the document as parent, this appends the root element that the units' WriteXML
		// calls add to.
		XmlElement game = XMLHelper.WriteNode(doc, "Game");
		inhibitor.WriteXML(game);
		pad.WriteXML(game);
		artifact.WriteXML(game);
		
		// GameSpace skips its ticks while paused, so the loop stops early once the game pauses.
		for(int frame = 0; frame < 200 && !gameSpace.paused; frame++)
		{
			GameObject.RunFrame();
		}
		Console.WriteLine("Aircraft: " + fly.currentState);
		Console.WriteLine("Dialog showing: " + MessageDialogManager.messageDialogManagerShowing + ", game paused: " + gameSpace.paused);
		Console.WriteLine("Dialog text: " + artifact.mdm.GetComponent<UILabel>().text.Replace("\n", " | "));
		Console.WriteLine("Saved units:");
		doc.Save(Console.Out);
		Console.WriteLine();
	}
	
	/// <summary>
	/// Sets the world position from the tile, for example tile (20, 20) to (160, 160), before
	/// adding the component. Awake therefore runs inside AddComponent with the right position, but
	/// gameSpaceX and gameSpaceY are still 0 until the following lines set them.
	/// </summary>
	private static T Place<T>(GameSpace gameSpace, GameObject unit, int x, int y) where T : UnitManager, new()
	{
		unit.transform.position = new Vector3(gameSpace.GetWorldX(x), gameSpace.GetWorldY(y), 0);
		T unitManager = unit.AddComponent<T>();
		unitManager.gameSpaceX = x;
		unitManager.gameSpaceY = y;
		return unitManager;
	}
}
