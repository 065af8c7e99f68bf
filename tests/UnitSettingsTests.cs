/*
 * Tests the static UnitSettings store: each unit's limit, cost and count, the build labels it
 * refreshes, and the kill and build tallies that unlock achievements. It also tests saving and
 * loading through XML. SceneTest clears the store and calls Init before each test, so each test
 * starts from the default table. Calling Init again within a test resets that table before a read.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Xunit;


public class UnitSettingsTests : SceneTest
{
	private static UILabel BuildLabel(string unit)
	{
		UILabel label = new GameObject("BuildButton").AddComponent<UILabel>();
		// Entering the label in BuildHandlers.buildLabels is what lets UnitSettings write to its
		// text.
		BuildHandlers.buildLabels[unit] = label;
		return label;
	}
	
	[Fact]
	public void Init_FillsTheStoreAndUnknownUnitsFallBack()
	{
		Assert.Equal(0, UnitSettings.GetUnitLimit(UnitSettings.UNIT_THOR));
		Assert.Equal(1, UnitSettings.GetUnitLimit(UnitSettings.UNIT_NUMEN));
		Assert.Equal(1, UnitSettings.GetRemainingCount(UnitSettings.UNIT_TECHPODFIRERATE));
		Assert.Equal(0, UnitSettings.GetRemainingCount(UnitSettings.UNIT_THOR));
		Assert.Equal(int.MaxValue, UnitSettings.GetRemainingCount(UnitSettings.UNIT_REACTOR));
		Assert.Equal(50, UnitSettings.GetUnitCost(UnitSettings.UNIT_REACTOR));
		
		// An unknown name falls back to limit -1, cost 1, count 0 and remaining 0, and the setters
		// ignore it rather than adding it.
		Assert.Equal(-1, UnitSettings.GetUnitLimit("Unknown"));
		Assert.Equal(1, UnitSettings.GetUnitCost("Unknown"));
		Assert.Equal(0, UnitSettings.GetUnitCount("Unknown"));
		Assert.Equal(0, UnitSettings.GetRemainingCount("Unknown"));
		UnitSettings.SetUnitLimit("Unknown", 3);
		UnitSettings.IncrementUnitCount("Unknown");
		Assert.Equal(-1, UnitSettings.GetUnitLimit("Unknown"));
		Assert.Equal(0, UnitSettings.GetUnitCount("Unknown"));
	}
	
	[Fact]
	public void Setters_ChangeTheStoreAndOnlySomeRefreshTheBuildLabels()
	{
		UILabel numen = BuildLabel(UnitSettings.UNIT_NUMEN);
		UILabel reactor = BuildLabel(UnitSettings.UNIT_REACTOR);
		
		UnitSettings.SetUnitLimit(UnitSettings.UNIT_NUMEN, 3);
		// The label shows the remaining count: limit 3 with count 0 shows 3, an increment gives 2,
		// and a decrement gives 3 again. The reactor's label is never written.
		Assert.Equal("3", numen.text);
		Assert.Equal(string.Empty, reactor.text);
		UnitSettings.IncrementUnitCount(UnitSettings.UNIT_NUMEN);
		Assert.Equal("2", numen.text);
		UnitSettings.DecrementUnitCount(UnitSettings.UNIT_NUMEN);
		Assert.Equal("3", numen.text);
		
		// SetUnitData and SetUnitCount change the store but leave the label at 3, although the
		// remaining count is now 5 - 4 = 1.
		UnitSettings.SetUnitData(UnitSettings.UNIT_NUMEN, 5, 120);
		UnitSettings.SetUnitCount(UnitSettings.UNIT_NUMEN, 4);
		Assert.Equal("3", numen.text);
		Assert.Equal(120, UnitSettings.GetUnitCost(UnitSettings.UNIT_NUMEN));
		Assert.Equal(1, UnitSettings.GetRemainingCount(UnitSettings.UNIT_NUMEN));
	}
	
	[Fact]
	public void Tallies_CountAndUnlockTheSmallThenTheLargeAchievement()
	{
		HashSet<CW3SteamAchievements.Achievement> unlocked = CW3SteamAchievements.instance.unlocked;
		// 19 emitter kills unlock ACH_104 but not ACH_109, and the 20th kill unlocks ACH_109.
		for(int i = 0; i < 19; i++)
		{
			UnitSettings.IncrementEnemyKilledCount(UnitSettings.UNIT_EMITTER);
		}
		Assert.Contains(CW3SteamAchievements.Achievement.ACH_104, unlocked);
		Assert.DoesNotContain(CW3SteamAchievements.Achievement.ACH_109, unlocked);
		UnitSettings.IncrementEnemyKilledCount(UnitSettings.UNIT_EMITTER);
		Assert.Contains(CW3SteamAchievements.Achievement.ACH_109, unlocked);
		Assert.Equal(20, UnitSettings.GetEnemyKilledCount(UnitSettings.UNIT_EMITTER));
		
		// The first numen build unlocks ACH_63 and the second ACH_82.
		UnitSettings.IncrementPlayerUnitBuildCount(UnitSettings.UNIT_NUMEN);
		Assert.Contains(CW3SteamAchievements.Achievement.ACH_63, unlocked);
		UnitSettings.IncrementPlayerUnitBuildCount(UnitSettings.UNIT_NUMEN);
		Assert.Contains(CW3SteamAchievements.Achievement.ACH_82, unlocked);
	}
	
	[Fact]
	public void Tallies_CountWithoutUnlockingInEditModeAndThrowOnUnknownUnits()
	{
		// In edit mode the tallies still count but unlock nothing.
		GameSpace.editMode = true;
		UnitSettings.IncrementPlayerUnitBuildCount(UnitSettings.UNIT_COLLECTOR);
		UnitSettings.IncrementEnemyKilledCount(UnitSettings.UNIT_INHIBITOR);
		Assert.Equal(1, UnitSettings.GetPlayerUnitBuildCount(UnitSettings.UNIT_COLLECTOR));
		Assert.Equal(1, UnitSettings.GetEnemyKilledCount(UnitSettings.UNIT_INHIBITOR));
		Assert.Empty(CW3SteamAchievements.instance.unlocked);
		
		// Unlike the setters, the tallies throw KeyNotFoundException for a name missing from their
		// tables, whether a tech pod or an unknown one.
		Assert.Throws<KeyNotFoundException>(() => UnitSettings.IncrementPlayerUnitBuildCount(UnitSettings.UNIT_TECHPODFIRERATE));
		Assert.Throws<KeyNotFoundException>(() => UnitSettings.IncrementEnemyKilledCount("Unknown"));
	}
	
	private static XmlDocument Save()
	{
		XmlDocument doc = new XmlDocument();
		// Writes the settings under a Game root node, the form ReadXML takes back from the
		// document.
		UnitSettings.WriteXML(XMLHelper.WriteNode(doc, "Game"));
		return doc;
	}
	
	[Fact]
	public void SaveAndLoad_GiveBackTheSettingsAndTallies()
	{
		// The saved limit 2, cost 400, tech limits, flags and both tallies must all come back
		// after Init resets the store.
		UnitSettings.SetUnitData(UnitSettings.UNIT_THOR, 2, 400);
		UnitSettings.freeBuildNullifier = true;
		UnitSettings.techLimits["TechFireRate"] = 3;
		UnitSettings.techLimits["TechPacketSpeed"] = 7;
		UnitSettings.allowSingularity = false;
		UnitSettings.IncrementPlayerUnitBuildCount(UnitSettings.UNIT_SNIPER);
		UnitSettings.IncrementEnemyKilledCount(UnitSettings.UNIT_RUNNER);
		XmlDocument doc = Save();
		
		// The count is not saved: the one in memory stays.
		UnitSettings.Init();
		UnitSettings.SetUnitCount(UnitSettings.UNIT_THOR, 1);
		UnitSettings.ReadXML(doc);
		Assert.Equal(2, UnitSettings.GetUnitLimit(UnitSettings.UNIT_THOR));
		Assert.Equal(400, UnitSettings.GetUnitCost(UnitSettings.UNIT_THOR));
		Assert.Equal(1, UnitSettings.GetUnitCount(UnitSettings.UNIT_THOR));
		Assert.True(UnitSettings.freeBuildNullifier);
		Assert.Equal(3, UnitSettings.techLimits["TechFireRate"]);
		Assert.Equal(7, UnitSettings.techLimits["TechPacketSpeed"]);
		Assert.False(UnitSettings.allowSingularity);
		Assert.Equal(1, UnitSettings.GetPlayerUnitBuildCount(UnitSettings.UNIT_SNIPER));
		Assert.Equal(1, UnitSettings.GetEnemyKilledCount(UnitSettings.UNIT_RUNNER));
		
		// The pre-read makes every unit unlimited and uncounted, at its saved cost.
		UnitSettings.Init();
		UnitSettings.SetUnitCount(UnitSettings.UNIT_THOR, 1);
		UnitSettings.PreTemporaryReadXML(doc);
		Assert.Equal(-1, UnitSettings.GetUnitLimit(UnitSettings.UNIT_THOR));
		Assert.Equal(0, UnitSettings.GetUnitCount(UnitSettings.UNIT_THOR));
		Assert.Equal(400, UnitSettings.GetUnitCost(UnitSettings.UNIT_THOR));
		// Tech limits are still read in the pre-read.
		Assert.Equal(3, UnitSettings.techLimits["TechFireRate"]);
	}
	
	[Fact]
	public void ReadXML_ClampsTechLimitsAndIgnoresASaveWithoutSettings()
	{
		// Tech limits out of range are clamped on reading: 9 becomes 5 and -2 becomes 10, while 4
		// is kept.
		UnitSettings.techLimits["TechFireRate"] = 9;
		UnitSettings.techLimits["TechBuildSpeed"] = -2;
		UnitSettings.techLimits["TechMoveSpeed"] = 4;
		XmlDocument doc = Save();
		UnitSettings.ReadXML(doc);
		Assert.Equal(5, UnitSettings.techLimits["TechFireRate"]);
		Assert.Equal(10, UnitSettings.techLimits["TechBuildSpeed"]);
		Assert.Equal(4, UnitSettings.techLimits["TechMoveSpeed"]);
		
		XmlDocument empty = new XmlDocument();
		XMLHelper.WriteNode(empty, "Game");
		UnitSettings.SetUnitLimit(UnitSettings.UNIT_RELAY, 8);
		// A Game node without settings changes nothing, so the relay limit of 8 set just before
		// survives.
		UnitSettings.ReadXML(empty);
		Assert.Equal(8, UnitSettings.GetUnitLimit(UnitSettings.UNIT_RELAY));
		Assert.Equal(4, UnitSettings.techLimits["TechMoveSpeed"]);
	}
}
