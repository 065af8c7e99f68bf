/*
 * Tests a drone landing pad and its aircraft, each in a fresh scene from SceneTest, by calling pad
 * methods and then stepping frames. Most tests build a pad with Pad(), set a route with SetStart
 * then SetFinish, and read the results from the scene. Those results are the marker objects found
 * by name, their renderers and sprite colours, the shared VectorLine list and AudioController's
 * played list. SetTempStart and SetTempFinish only place pending markers, while SetStart followed
 * by SetFinish deploys a route, so the order of those two calls matters.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Xunit;


public class LandingPadTests : SceneTest
{
	/// <summary>
	/// Expected sprite colours: full green marks a route's start, and white is what deployed
	/// markers turn to while another route is pending.
	/// </summary>
	private static readonly Color Green = new Color(0, 1, 0);
	private static readonly Color White = new Color(1, 1, 1);
	
	/// <summary>
	/// A strafe drone pad at (10, 10), started and built, with its aircraft started.
	/// </summary>
	private LandingPadManager Pad()
	{
		// A frame is stepped on each side of BuildComplete. The first runs the pad's start-up,
		// which creates the aircraft; the second lets the now-built pad add that aircraft to
		// gameSpace.units.
		LandingPadManager pad = this.Place<StrafeDroneLandingPadManager>(new GameObject(UnitSettings.UNIT_STRAFERPAD), 10, 10);
		Frames(1);
		pad.BuildComplete();
		Frames(1);
		return pad;
	}
	
	private static FlyManager Aircraft(LandingPadManager pad)
	{
		return pad.flyingUnit.GetComponent<FlyManager>();
	}
	
	// The pending markers, start then finish.
	private static List<GameObject> Pending()
	{
		// Named matches whole names, so these lists hold the clones in scene order. A second pad's
		// markers follow the first's, which is why the load test reads indexes 2 and 3.
		return Named("DroneTargetIndicator(Clone)");
	}
	
	// The deployed markers, start then finish.
	private static List<GameObject> Deployed()
	{
		return Named("Drone(Clone)");
	}
	
	private static bool Shown(GameObject marker)
	{
		// Hiding only turns the renderer off, so a hidden marker stays in the scene and still
		// counts in Pending() and Deployed().
		return marker.GetComponent<Renderer>().enabled;
	}
	
	private static Color ColorOf(GameObject marker)
	{
		return marker.GetComponent<PackedSprite>().color;
	}
	
	private static VectorLine Line(string name)
	{
		// Find gives null when no line has the name, so a missing line fails the test on a null
		// reference rather than on an assert.
		return VectorLine.lines.Find(line => line.name == name);
	}
	
	[Fact]
	public void Start_MakesTheAircraftAndTheBuiltPadHandsItsStateOn()
	{
		LandingPadManager pad = this.Place<StrafeDroneLandingPadManager>(new GameObject(UnitSettings.UNIT_STRAFERPAD), 10, 10);
		Frames(1);
		FlyManager aircraft = Aircraft(pad);
		Assert.Equal("StrafeDrone(Clone)", pad.flyingUnit.name);
		// Before BuildComplete the aircraft already exists at the pad's own position, but it is
		// inactive and is added to gameSpace.units only on a frame after the build.
		Assert.False(pad.flyingUnit.active);
		Assert.Equal(aircraft.MAX_HEALTH, aircraft.health);
		Assert.False(aircraft.isBuilding);
		Assert.Same(pad, aircraft.landingPadManager);
		Assert.Equal(this.World(10, 10), pad.flyingUnit.transform.position);
		
		pad.BuildComplete();
		Assert.True(pad.flyingUnit.active);
		Frames(1);
		Assert.Contains(aircraft, this.gameSpace.units);
		
		// No frame is stepped, so these pad setters must pass on to the aircraft at once: selected
		// shows as indicated, while armed and enabled are copied.
		pad.selected = true;
		pad.armed = false;
		pad.enabled = false;
		Assert.True(aircraft.indicated);
		Assert.False(aircraft.armed);
		Assert.False(aircraft.enabled);
	}
	
	[Fact]
	public void DestroyUnit_TakesTheAircraftMarkersAndLinesWithIt()
	{
		LandingPadManager pad = this.Pad();
		pad.SetStart(20, 10);
		pad.SetFinish(20, 20);
		GameObject aircraft = pad.flyingUnit;
		// A set route leaves two pending and two deployed markers plus two lines, and DestroyUnit
		// must take all of them.
		Assert.Equal(4, Pending().Count + Deployed().Count);
		Assert.Equal(2, VectorLine.lines.Count);
		
		pad.DestroyUnit(true, 1, false);
		
		Assert.True(Aircraft(pad).destroyed);
		Assert.DoesNotContain(aircraft, GameObject.scene);
		Assert.Empty(Pending());
		Assert.Empty(Deployed());
		Assert.Empty(VectorLine.lines);
	}
	
	[Fact]
	public void SetFinish_SendsTheAircraftAndDeploysTheRoute()
	{
		LandingPadManager pad = this.Pad();
		pad.selected = true;
		pad.SetStart(20, 10);
		Assert.True(Shown(Pending()[0]));
		pad.SetFinish(20, 20);
		
		// Without autoLaunch, SetFinish launches within the same call: it plays one takeoff sound,
		// deselects the pad and hides both pending markers.
		Assert.Equal(FlyManager.FlyState.Flying, Aircraft(pad).currentState);
		Assert.Equal(new List<string> { "takeoff" }, AudioController.played);
		Assert.False(pad.selected);
		Assert.False(Shown(Pending()[0]) || Shown(Pending()[1]));
		// Deployed markers sit on their tiles with z at -0.01, and the deployed line's two points
		// are exactly their positions.
		Assert.Equal(this.World(20, 10) + new Vector3(0, 0, -0.01f), Deployed()[0].transform.position);
		Assert.Equal(this.World(20, 20) + new Vector3(0, 0, -0.01f), Deployed()[1].transform.position);
		VectorLine line = Line("deployedDualTargetLine");
		Assert.True(line.active);
		Assert.Equal(Deployed()[0].transform.position, line.points3[0]);
		Assert.Equal(Deployed()[1].transform.position, line.points3[1]);
	}
	
	[Fact]
	public void SetFinish_DropsAShortFinishAndNeedsAStart()
	{
		LandingPadManager pad = this.Pad();
		pad.SetStart(20, 10);
		// A finish three tiles across and three up from the start is dropped as too short: the
		// start stays deployed, but the finish marker and the route line stay hidden.
		pad.SetFinish(23, 13);
		Assert.True(Shown(Deployed()[0]));
		Assert.False(Shown(Deployed()[1]));
		Assert.False(Line("deployedDualTargetLine").active);
		
		// Exactly five tiles is far enough.
		pad.SetStart(20, 10);
		pad.SetFinish(23, 14);
		Assert.True(Shown(Deployed()[1]));
		
		AudioController.played.Clear();
		// The route is already deployed and no new SetStart comes first, so this SetFinish leaves
		// the finish where it was and plays no sound.
		pad.SetFinish(40, 40);
		Assert.Equal(this.World(23, 14) + new Vector3(0, 0, -0.01f), Deployed()[1].transform.position);
		Assert.Empty(AudioController.played);
	}
	
	[Fact]
	public void PendingRoutes_AreDroppedByDeselectingAndPreviewsNeverLaunch()
	{
		LandingPadManager pad = this.Pad();
		// The Temp setters show both pending markers but leave the aircraft on its pad.
		pad.SetTempStart(20, 10);
		pad.SetTempFinish(22, 10);
		Assert.True(Shown(Pending()[0]) && Shown(Pending()[1]));
		Assert.Equal(FlyManager.FlyState.OnPad, Aircraft(pad).currentState);
		
		pad.selected = false;
		Assert.False(Shown(Pending()[0]) || Shown(Pending()[1]));
		
		pad.SetStart(20, 10);
		pad.SetFinish(20, 20);
		// A SetStart after a deployed route leaves a pending start, and ClearTargets hides it
		// together with both deployed markers.
		pad.SetStart(30, 30);
		pad.ClearTargets();
		Assert.False(Shown(Pending()[0]) || Shown(Deployed()[0]) || Shown(Deployed()[1]));
	}
	
	[Fact]
	public void AutoLaunch_LeavesTheRouteToTheAircraftsNextTick()
	{
		LandingPadManager pad = this.Pad();
		// With autoLaunch on, SetFinish does not launch; the aircraft takes off during the next
		// frame and plays no takeoff sound.
		pad.autoLaunch = true;
		pad.SetStart(20, 10);
		pad.SetFinish(20, 20);
		Assert.Equal(FlyManager.FlyState.OnPad, Aircraft(pad).currentState);
		
		Frames(1);
		Assert.Equal(FlyManager.FlyState.Flying, Aircraft(pad).currentState);
		Assert.Empty(AudioController.played);
	}
	
	[Fact]
	public void Aircraft_FliesToTheStartThenTheFinishThenBackToItsPad()
	{
		LandingPadManager pad = this.Pad();
		pad.SetStart(20, 10);
		pad.SetFinish(20, 20);
		List<Vector3> visited = new List<Vector3>();
		// The loop ends once the aircraft leaves Flying, or after 500 frames at most. Each
		// position is recorded after its frame, so the last entry is where it landed.
		for(int frame = 0; frame < 500 && Aircraft(pad).currentState == FlyManager.FlyState.Flying; frame++)
		{
			Frames(1);
			visited.Add(pad.flyingUnit.transform.position);
		}
		
		// IndexOf compares for exact equality, so the aircraft must stand exactly on the start and
		// finish tile positions on some frame.
		int start = visited.IndexOf(this.World(20, 10));
		int finish = visited.IndexOf(this.World(20, 20));
		Assert.True(start >= 0 && finish > start);
		Assert.Equal(this.World(10, 10), visited[visited.Count - 1]);
		Assert.Equal(FlyManager.FlyState.OnPad, Aircraft(pad).currentState);
	}
	
	[Fact]
	public void Relaunch_FliesTheDeployedRouteAgain()
	{
		LandingPadManager pad = this.Pad();
		FlyManager aircraft = Aircraft(pad);
		pad.SetStart(20, 10);
		pad.SetFinish(20, 20);
		// 100 frames is long enough for this route to be flown and landed, as the OnPad check
		// requires.
		Frames(100);
		Assert.Equal(FlyManager.FlyState.OnPad, aircraft.currentState);
		
		// Re-enabling relaunches with the takeoff sound; Relaunch() mutes it for that call only.
		pad.enabled = false;
		pad.enabled = true;
		Assert.Equal(FlyManager.FlyState.Flying, aircraft.currentState);
		// Two sounds in all: the first launch from SetFinish and this relaunch.
		Assert.Equal(2, AudioController.played.Count);
		
		Frames(100);
		pad.Relaunch();
		Assert.Equal(FlyManager.FlyState.Flying, aircraft.currentState);
		// Still two sounds, and playTakeoffSound is set again afterwards.
		Assert.Equal(2, AudioController.played.Count);
		Assert.True(aircraft.playTakeoffSound);
		
		// A pad still being built does not relaunch.
		Frames(100);
		pad.isBuilding = true;
		pad.enabled = false;
		pad.enabled = true;
		Assert.Equal(FlyManager.FlyState.OnPad, aircraft.currentState);
	}
	
	[Fact]
	public void Markers_AreColouredByRouteAndDeployedOnesFadeUntilHovered()
	{
		LandingPadManager pad = this.Pad();
		pad.SetStart(20, 10);
		Assert.Equal(Green, ColorOf(Pending()[0]));
		pad.SetFinish(20, 20);
		Assert.Equal(Green, ColorOf(Deployed()[0]));
		// The deployed finish is a darker green (0, 0.8, 0) than the start.
		Assert.Equal(new Color(0, 0.8f, 0), ColorOf(Deployed()[1]));
		
		pad.SetTempStart(40, 40);
		pad.SetTempFinish(42, 40);
		// While a pending route is placed, its finish shows red and both deployed markers turn
		// white.
		Assert.Equal(new Color(1, 0, 0), ColorOf(Pending()[1]));
		Assert.Equal(White, ColorOf(Deployed()[0]));
		Assert.Equal(White, ColorOf(Deployed()[1]));
		
		// With the mouse at (13, 13) the deployed markers reach full alpha within one frame. After
		// the mouse moves to (60, 60), they and the route line fade to about 0.95 over ten frames.
		this.MouseAt(13, 13);
		Frames(1);
		Assert.Equal(1, ColorOf(Deployed()[0]).a);
		this.MouseAt(60, 60);
		Frames(10);
		Assert.Equal(0.95f, ColorOf(Deployed()[1]).a, 3);
		Assert.Equal(0.95f, Line("deployedDualTargetLine").color.a, 3);
		
		// Selecting the pad brings back full alpha without any hover.
		pad.selected = true;
		Frames(1);
		Assert.Equal(1, ColorOf(Deployed()[1]).a);
	}
	
	[Fact]
	public void RequestRates_AreSetOnceBuiltAndLowerOverAPowerZone()
	{
		// Marks tile (30, 30) as a power zone in the flat map, which is indexed x + y *
		// GAMESPACE_WIDTH.
		this.gameSpace.powerZoneMap[30 + 30 * GameSpace.GAMESPACE_WIDTH] = 1;
		LandingPadManager plain = this.Place<StrafeDroneLandingPadManager>(new GameObject("pad"), 10, 10);
		LandingPadManager powered = this.Place<BomberDroneLandingPadManager>(new GameObject("pad"), 30, 30);
		// The bomber pad needs a bomber prefab, so the strafer prefab is stored under the bomber
		// key before the start-up frames run.
		Resources.assets[UnitSettings.UNIT_BOMBER] = Resources.assets[UnitSettings.UNIT_STRAFER];
		Frames(2);
		// Rates stay 0 until BuildComplete. After it, the strafe pad off the zone gets 15 and the
		// bomber pad on the zone gets 5, for both packet kinds.
		Assert.Equal(0, plain.PACKET_REQUEST_RATE);
		
		plain.BuildComplete();
		powered.BuildComplete();
		Frames(1);
		Assert.Equal(15, plain.PACKET_REQUEST_RATE);
		Assert.Equal(15, plain.PACKETAC_REQUEST_RATE);
		Assert.Equal(5, powered.PACKET_REQUEST_RATE);
		Assert.Equal(5, powered.PACKETAC_REQUEST_RATE);
	}
	
	[Fact]
	public void SaveAndLoad_KeepBothRoutesAutoLaunchAndTheAircraftsState()
	{
		LandingPadManager saved = this.Pad();
		saved.SetStart(20, 10);
		saved.SetFinish(20, 20);
		saved.SetTempStart(30, 30);
		saved.autoLaunch = true;
		saved.enabled = false;
		saved.armed = false;
		XmlDocument doc = new XmlDocument();
		// The node holds the deployed route, the pending start from SetTempStart, autoLaunch, and
		// the disabled and disarmed state.
		XmlNode node = saved.WriteXML(doc);
		Assert.Equal("LandingPad", node.Name);
		
		// ReadXML runs before Start; the built pad's aircraft comes out active, disabled and disarmed.
		LandingPadManager loaded = this.Place<StrafeDroneLandingPadManager>(new GameObject("pad"), 0, 0);
		loaded.ReadXML(node);
		Frames(1);
		Assert.True(loaded.autoLaunch);
		Assert.True(loaded.flyingUnit.active);
		Assert.False(Aircraft(loaded).enabled || Aircraft(loaded).armed);
		// Writing the loaded pad again gives identical XML, so every saved field is read back.
		Assert.Equal(node.OuterXml, loaded.WriteXML(new XmlDocument()).OuterXml);
		// The loaded pad's markers come after the saved pad's in the scene: index 3 is its
		// deployed finish and index 2 its pending start, which is still shown.
		Assert.Equal(this.World(20, 20) + new Vector3(0, 0, -0.01f), Deployed()[3].transform.position);
		Assert.True(Shown(Pending()[2]));
	}
}
