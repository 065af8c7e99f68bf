/*
 * Tests an inhibitor on a live scene. They check its square of counts on the anti-orbital map and
 * the size of its field sprite, its amount and interval labels, and what destroying it does to the
 * map, the inhibited record, the inhibitor stat and achievements. A last test checks its save and
 * load. Each test builds inhibitors with the Inhibitor helper and runs frames before it asserts,
 * since the expected marks and labels are only checked after a frame.
 */
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;


public class InhibitorTests : SceneTest
{
	/// <summary>
	/// Builds an inhibitor with a producer and an AEField child holding a sprite. The field is
	/// parented first, so it is child 0 and labels added later follow it.
	/// </summary>
	private InhibitorManager Inhibitor(int x, int y, int range)
	{
		GameObject inhibitorObject = new GameObject("Inhibitor");
		ProducerManager producer = inhibitorObject.AddComponent<ProducerManager>();
		producer.productionBaseAmt = 2500000;
		producer.productionInterval = 45;
		GameObject field = new GameObject("AEField");
		field.AddComponent<Renderer>();
		field.AddComponent<PackedSprite>();
		field.transform.parent = inhibitorObject.transform;
		
		InhibitorManager inhibitor = this.Place<InhibitorManager>(inhibitorObject, x, y);
		inhibitor.RANGE = range;
		return inhibitor;
	}
	
	private int Count(int x, int y)
	{
		return this.gameSpace.antiOrbitalMap[x + y * GameSpace.GAMESPACE_WIDTH];
	}
	
	private static PackedSprite FieldSprite(InhibitorManager inhibitor)
	{
		return inhibitor.transform.Find("AEField").GetComponent<PackedSprite>();
	}
	
	[Fact]
	public void Start_MarksTheSquareAroundItAndSizesTheFieldSprite()
	{
		// Range 3 at (10, 10) covers tiles 7 to 13 on both axes: 7 by 7 is 49 tiles, each counted
		// once.
		InhibitorManager inhibitor = this.Inhibitor(10, 10, 3);
		Frames(1);
		
		for(int y = 0; y < 20; y++)
		{
			for(int x = 0; x < 20; x++)
			{
				Assert.Equal(x >= 7 && x <= 13 && y >= 7 && y <= 13 ? 1 : 0, this.Count(x, y));
			}
		}
		Assert.Equal(49, this.gameSpace.antiOrbitalMap.Sum());
		// The field is 48 wide for range 3 and 64 wide for range 4 in the save test, which is 16
		// world units per step of range.
		Assert.Equal(48, FieldSprite(inhibitor).width);
		Assert.Equal(48, FieldSprite(inhibitor).height);
	}
	
	[Fact]
	public void Start_OverlapsAddUpTilesOffTheMapAreSkippedAndRangeZeroMarksNothing()
	{
		this.Inhibitor(10, 10, 3);
		this.Inhibitor(14, 10, 3);
		this.Inhibitor(60, 60, 0);
		Frames(1);
		// Columns 11 to 13 lie in both squares, so they count 2. Column 17 is reached only by the
		// second inhibitor. Range 0 adds nothing, so the sum is 49 + 49.
		Assert.Equal(2, this.Count(11, 10));
		Assert.Equal(2, this.Count(13, 13));
		Assert.Equal(1, this.Count(17, 10));
		Assert.Equal(98, this.gameSpace.antiOrbitalMap.Sum());
		
		this.Inhibitor(0, GameSpace.GAMESPACE_HEIGHT - 1, 3);
		Frames(1);
		// At (0, 95) with range 3, only x 0 to 3 and y 92 to 95 are on the map: 4 by 4 is 16
		// tiles.
		Assert.Equal(98 + 16, this.gameSpace.antiOrbitalMap.Sum());
	}
	
	[Fact]
	public void DestroyUnit_WithdrawsExactlyItsOwnCounts()
	{
		InhibitorManager first = this.Inhibitor(10, 10, 3);
		this.Inhibitor(14, 10, 3);
		InhibitorManager corner = this.Inhibitor(0, 0, 3);
		Frames(1);
		
		first.DestroyUnit(false, 1, true);
		corner.DestroyUnit(false, 1, true);
		
		// Only the second inhibitor's 49 remain. The shared tile (11, 10) drops from 2 to 1, and
		// the corner's 16 tiles go back to 0.
		Assert.Equal(49, this.gameSpace.antiOrbitalMap.Sum());
		Assert.Equal(1, this.Count(11, 10));
		Assert.Equal(0, this.Count(10, 10));
		Assert.Equal(0, this.Count(0, 0));
		Assert.DoesNotContain(first, this.gameSpace.inhibitors);
	}
	
	[Fact]
	public void Labels_ShowTheProducerWhileTheMouseIsNearAndTheFieldOnlyWhileAiming()
	{
		InhibitorManager inhibitor = this.Inhibitor(10, 10, 3);
		GameObject field = inhibitor.transform.Find("AEField").gameObject;
		Frames(1);
		UILabel amount = inhibitor.transform.GetChild(1).GetComponent<UILabel>();
		UILabel interval = inhibitor.transform.GetChild(2).GetComponent<UILabel>();
		// 2500000 is expected as 2.5, and later 1000000 as 1. An interval of 45 is expected as
		// 1.5.
		Assert.Equal("Amt: 2.5", amount.text);
		Assert.Equal("Interval: 1.5", interval.text);
		Assert.False(amount.enabled || interval.enabled);
		Assert.False(field.active);
		
		// (13, 7) is 3 tiles off on both axes, inside range 3. (14, 10) is 4 off, outside it.
		this.MouseAt(13, 7);
		Frames(1);
		Assert.True(amount.enabled && interval.enabled);
		
		this.MouseAt(14, 10);
		Frames(1);
		Assert.False(amount.enabled || interval.enabled);
		
		// Over the UI nothing changes, not even the text.
		UICamera.hoveredObject = field;
		this.MouseAt(10, 10);
		inhibitor.GetComponent<ProducerManager>().productionBaseAmt = 1000000;
		this.gameSpace.commandCenter.orbitalFireMode = CommandCenterManager.OrbitalFireMode.Targeting;
		Frames(1);
		Assert.False(amount.enabled);
		Assert.Equal("Amt: 2.5", amount.text);
		Assert.False(field.active);
		
		// Once nothing is hovered, the new amount and the targeting mode both take effect in one
		// frame.
		UICamera.hoveredObject = null;
		Frames(1);
		Assert.True(amount.enabled);
		Assert.Equal("Amt: 1", amount.text);
		Assert.True(field.active);
	}
	
	[Fact]
	public void DestroyUnit_UninhibitsTheSystemAndTakesNullifierTargetsOnlyWhenNotManual()
	{
		GameSpace.systemGUIDToUninhibit = "system-1";
		InhibitorManager first = this.Inhibitor(10, 10, 3);
		InhibitorManager second = this.Inhibitor(40, 40, 3);
		InhibitorManager third = this.Inhibitor(80, 80, 3);
		Frames(1);
		Assert.True(InhibitedManager.GetInhibited("system-1"));
		
		first.DestroyUnit(true, 1, true);
		Assert.False(InhibitedManager.GetInhibited("system-1"));
		Assert.False(second.destroyed || third.destroyed);
		
		second.DestroyUnit(true, 1, false);
		// The third inhibitor sits far outside range 3 of the second, yet it is expected to be
		// destroyed by the second's non-manual destruction.
		Assert.True(third.destroyed);
		Assert.Empty(this.gameSpace.inhibitors);
		Assert.Equal(0, this.gameSpace.antiOrbitalMap.Sum());
	}
	
	[Fact]
	public void DestroyUnit_InSector200_RaisesTheInhibitorStatByItsRules()
	{
		CW3SteamAchievements achievements = CW3SteamAchievements.instance;
		SectorManager.ID = 200;
		
		// Below the sector's count of uninhibited systems the stat is raised to it.
		GameSpace.systemGUIDToUninhibit = "a";
		// Sector 200 has one uninhibited system, "a", and the stat starts below that, so it is
		// raised to 1.
		this.DestroyNew(false);
		Assert.Equal(1, achievements.GetStat("STAT_INHIBITORS").val);
		Assert.Equal(1u, achievements.progress[CW3SteamAchievements.Achievement.ACH_17]);
		
		// A system still inhibited adds one; past 20 the progress goes to ACH_18.
		achievements.SetStat("STAT_INHIBITORS", 30);
		GameSpace.systemGUIDToUninhibit = "b";
		// The stat of 30 is not below the sector's count of 2, so one is added, giving 31.
		this.DestroyNew(false);
		Assert.Equal(31, achievements.GetStat("STAT_INHIBITORS").val);
		Assert.Equal(31u, achievements.progress[CW3SteamAchievements.Achievement.ACH_18]);
		
		// A system already uninhibited, or a manual destruction, leaves the stat alone.
		this.DestroyNew(false);
		GameSpace.systemGUIDToUninhibit = "c";
		this.DestroyNew(true);
		Assert.Equal(31, achievements.GetStat("STAT_INHIBITORS").val);
		// ACH_17 still holds its first progress of 1.
		Assert.Equal(1u, achievements.progress[CW3SteamAchievements.Achievement.ACH_17]);
		
		// Outside sector 200 the stat does not change.
		SectorManager.ID = 7;
		GameSpace.systemGUIDToUninhibit = "d";
		this.DestroyNew(false);
		Assert.Equal(31, achievements.GetStat("STAT_INHIBITORS").val);
	}
	
	[Fact]
	public void DestroyUnit_UnlocksACH131OnlyWhileNoneOfTheFiveEnemyTypesIsKilled()
	{
		this.DestroyNew(true);
		Assert.Contains(CW3SteamAchievements.Achievement.ACH_131, CW3SteamAchievements.instance.unlocked);
		
		CW3SteamAchievements.instance = new CW3SteamAchievements();
		// A single runner nest kill is enough to stop the unlock.
		UnitSettings.enemyKilledCounts[UnitSettings.UNIT_RUNNERNEST] = 1;
		this.DestroyNew(true);
		Assert.DoesNotContain(CW3SteamAchievements.Achievement.ACH_131, CW3SteamAchievements.instance.unlocked);
	}
	
	private void DestroyNew(bool manual)
	{
		InhibitorManager inhibitor = this.Inhibitor(10, 10, 1);
		Frames(1);
		inhibitor.DestroyUnit(true, 1, manual);
	}
	
	[Fact]
	public void SaveAndLoad_KeepTheRangeAndResizeTheField()
	{
		InhibitorManager saved = this.Inhibitor(10, 10, 4);
		XmlDocument doc = new XmlDocument();
		XmlNode node = saved.WriteXML(doc);
		Assert.Equal("Inhibitor", node.Name);
		Assert.Equal("4", node.SelectSingleNode("inhR").InnerText);
		
		// Loading replaces the range of 1 and the tile (0, 0) given here with the saved 4 and 10,
		// and the field is resized to 64.
		InhibitorManager loaded = this.Inhibitor(0, 0, 1);
		loaded.ReadXML(node);
		Assert.Equal(4, loaded.RANGE);
		Assert.Equal(10, loaded.gameSpaceX);
		Assert.Equal(64, FieldSprite(loaded).width);
	}
}
