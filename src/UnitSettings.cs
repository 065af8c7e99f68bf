/*
 * Holds game-wide static state for units: each unit type's build limit, cost and live count,
 * lifetime build and kill tallies, tech counters and tech ceilings, and two switches. Init seeds
 * the dictionaries and must run before the tally accessors, which index without key checks.
 * Callers report builds, removals and kills through the Increment and Decrement methods, and the
 * build and kill tallies also unlock achievements outside edit mode. WriteXML stores limits,
 * costs, tech ceilings, switches and tallies under a UnitSettings node, and ReadXML restores them
 * while keeping each unit's live count.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class UnitSettings {

	/// <summary>
	/// Keys for enemy types; only these six are seeded in enemyKilledCounts, so they are the only
	/// valid arguments to the kill-count methods.
	/// </summary>
	public static string UNIT_EMITTER = "Emitter";
	public static string UNIT_SPORETOWER = "SporeTower";
	public static string UNIT_RUNNER = "Runner";
	public static string UNIT_RUNNERNEST = "RunnerNest";
	public static string UNIT_AIREXCLUSION = "AETower";
	public static string UNIT_INHIBITOR = "Inhibitor";

	/// <summary>
	/// Keys for player-side units; they index unitData, and all except CommandNode also index
	/// playerUnitBuildCounts.
	/// </summary>
	public static string UNIT_COMMANDNODE = "CommandNode";
	public static string UNIT_COLLECTOR = "Collector";
	public static string UNIT_RELAY = "Relay";
	public static string UNIT_REACTOR = "Reactor";
	public static string UNIT_OREMINE = "OreMine";
	public static string UNIT_SIPHON = "Siphon";
	public static string UNIT_TERP = "TerraPod";
	public static string UNIT_GUPPYPAD = "SupplyDroneLandingPad";
	public static string UNIT_GUPPY = "SupplyDrone";
	public static string UNIT_PULSECANNON = "PulseCannon";
	public static string UNIT_MORTAR = "Mortar";
	public static string UNIT_STRAFERPAD = "StrafeDroneLandingPad";
	public static string UNIT_STRAFER = "StrafeDrone";
	public static string UNIT_BOMBERPAD = "BomberDroneLandingPad";
	public static string UNIT_BOMBER = "BomberDrone";
	public static string UNIT_SPRAYER = "Sprayer";
	public static string UNIT_NULLIFIER = "Nullifier";
	public static string UNIT_SHIELD = "ShieldGenerator";
	public static string UNIT_BEAM = "ParticleBeam";
	public static string UNIT_SNIPER = "Sniper";
	public static string UNIT_NUMEN = "Numen";
	public static string UNIT_BERTHA = "Bertha";
	public static string UNIT_THOR = "Thor";
	public static string UNIT_ANTIEMITTER = "AntiEmitter";
	public static string UNIT_OREDEPOSIT = "OreDeposit";
	public static string UNIT_RESOURCEPACK = "ResourcePack";
	public static string UNIT_POWERZONE = "PowerZone";
	public static string UNIT_TECHPODPACKETSPEED = "TechPodPacketSpeed";
	public static string UNIT_TECHPODENERGYSTORAGE = "TechPodEnergyStorage";
	public static string UNIT_TECHPODACSTORAGE = "TechPodACStorage";
	public static string UNIT_TECHPODFIRERANGE = "TechPodFireRange";
	public static string UNIT_TECHPODFIRERATE = "TechPodFireRate";
	public static string UNIT_TECHPODMOVESPEED = "TechPodMoveSpeed";

	/// <summary>
	/// Tech counters are reset in Init but are not written or read by the XML methods here.
	/// </summary>
	public static int techPacketSpeedCount = 0;
	public static int techEnergyStorageCount = 0;
	public static int techACStorageCount = 0;
	
	public static int techEnergyEfficiencyCount = 0;
	public static int techOreEfficiencyCount = 0;
	public static int techBuildSpeedCount = 0;
	public static int techFireRangeCount = 0;
	public static int techFireRateCount = 0;
	public static int techMoveSpeedCount = 0;
	
	public static bool freeBuildNullifier = false; // Is the Nullifier cost-free?
	/// <summary>
	/// Per-tech ceilings saved as "name;value" pairs. ReadXML forces the six finite entries back
	/// into the ranges 0 to 10 or 0 to 5, but it never checks the three -1 entries.
	/// </summary>
	public static Dictionary<string, int> techLimits = new Dictionary<string, int>() {
		{"TechPacketSpeed", -1},
		{"TechEnergyStorage", -1},
		{"TechACStorage", -1},
		{"TechEnergyEfficiency", 10},
		{"TechOreEfficiency", 10},
		{"TechBuildSpeed", 10},
		{"TechFireRate", 5},
		{"TechFireRange", 5},
		{"TechMoveSpeed", 5}
	};

	/// <summary>
	/// Saved under the optional "sing" node, so a save without it leaves this value as it was
	/// before loading.
	/// </summary>
	public static bool allowSingularity = true;

	//  How many of a unit can you build? Reactors are an example of a finite unit
	public static Dictionary<string, UnitData> unitData = new Dictionary<string, UnitData>();

	/// <summary>
	/// Running totals of player builds. They are compared against fixed thresholds to unlock
	/// achievements and are saved under "pubc_" nodes.
	/// </summary>
	public static Dictionary<string, int> playerUnitBuildCounts = new Dictionary<string, int>();

	/// <summary>
	/// Running totals of enemy kills. They work like the build totals, but are saved under "ekc_"
	/// nodes.
	/// </summary>
	public static Dictionary<string, int> enemyKilledCounts = new Dictionary<string, int>();

	/// <summary>
	/// Per-type build data. A negative limit means unlimited to GetRemainingCount, and count is the
	/// number currently in play. Because this is a struct, the dictionary hands out copies, so
	/// every setter must write the modified copy back into unitData.
	/// </summary>
	public struct UnitData {
		public int limit;
		public int cost;
		public int count;

		public UnitData(int limit, int cost, int count){
			this.limit = limit;
			this.cost = cost;
			this.count = count;
		}
	}

	public UnitSettings(){
	}

	/// <summary>
	/// Restores defaults for a new game. It overwrites seeded keys but never clears the
	/// dictionaries, so any unitData entry added by ReadXML under another key survives. Numen is
	/// capped at 1 and Thor at 0, so GetRemainingCount returns 0 for Thor until SetUnitLimit or
	/// ReadXML raises it.
	/// </summary>
	public static void Init(){
		unitData[UNIT_COMMANDNODE] = new UnitData(-1, 0, 0);
		unitData [UNIT_COLLECTOR] = new UnitData(-1, 5, 0);
		unitData [UNIT_RELAY] = new UnitData(-1, 10, 0);
		unitData [UNIT_REACTOR] = new UnitData(-1, 50, 0);
		unitData [UNIT_SHIELD] = new UnitData(-1, 75, 0);
		unitData [UNIT_OREMINE] = new UnitData(-1, 25, 0);
		unitData [UNIT_SIPHON] = new UnitData(-1, 5, 0);
		unitData [UNIT_TERP] = new UnitData(-1, 60, 0);
		unitData [UNIT_GUPPYPAD] = new UnitData(-1, 25, 0);
		unitData [UNIT_PULSECANNON] = new UnitData(-1, 25, 0);
		unitData [UNIT_MORTAR] = new UnitData(-1, 40, 0);
		unitData [UNIT_STRAFERPAD] = new UnitData(-1, 50, 0);
		unitData [UNIT_BOMBERPAD] = new UnitData(-1, 75, 0);
		unitData [UNIT_SPRAYER] = new UnitData(-1, 50, 0);
		unitData [UNIT_NULLIFIER] = new UnitData(-1, 50, 0);
		unitData [UNIT_BEAM] = new UnitData(-1, 20, 0);
		unitData [UNIT_SNIPER] = new UnitData(-1, 75, 0);
		unitData [UNIT_NUMEN] = new UnitData(1, 100, 0);
		unitData [UNIT_BERTHA] = new UnitData(-1, 250, 0);
		unitData [UNIT_THOR] = new UnitData(0, 500, 0);

		// CommandNode is not seeded here, so IncrementPlayerUnitBuildCount or
		// GetPlayerUnitBuildCount on it would throw KeyNotFoundException.
		playerUnitBuildCounts [UNIT_COLLECTOR] = 0;
		playerUnitBuildCounts [UNIT_RELAY] = 0;
		playerUnitBuildCounts [UNIT_REACTOR] = 0;
		playerUnitBuildCounts [UNIT_SHIELD] = 0;
		playerUnitBuildCounts [UNIT_OREMINE] = 0;
		playerUnitBuildCounts [UNIT_SIPHON] = 0;
		playerUnitBuildCounts [UNIT_TERP] = 0;
		playerUnitBuildCounts [UNIT_GUPPYPAD] = 0;
		playerUnitBuildCounts [UNIT_PULSECANNON] = 0;
		playerUnitBuildCounts [UNIT_MORTAR] = 0;
		playerUnitBuildCounts [UNIT_STRAFERPAD] = 0;
		playerUnitBuildCounts [UNIT_BOMBERPAD] = 0;
		playerUnitBuildCounts [UNIT_SPRAYER] = 0;
		playerUnitBuildCounts [UNIT_NULLIFIER] = 0;
		playerUnitBuildCounts [UNIT_BEAM] = 0;
		playerUnitBuildCounts [UNIT_SNIPER] = 0;
		playerUnitBuildCounts [UNIT_NUMEN] = 0;
		playerUnitBuildCounts [UNIT_BERTHA] = 0;
		playerUnitBuildCounts [UNIT_THOR] = 0;

		enemyKilledCounts [UNIT_EMITTER] = 0;
		enemyKilledCounts [UNIT_SPORETOWER] = 0;
		enemyKilledCounts [UNIT_RUNNER] = 0;
		enemyKilledCounts [UNIT_RUNNERNEST] = 0;
		enemyKilledCounts [UNIT_AIREXCLUSION] = 0;
		enemyKilledCounts [UNIT_INHIBITOR] = 0;

		techPacketSpeedCount = 0;
		techEnergyStorageCount = 0;
		techACStorageCount = 0;
		techEnergyEfficiencyCount = 0;
		techOreEfficiencyCount = 0;
		techBuildSpeedCount = 0;
		techFireRangeCount = 0;
		techFireRateCount = 0;
		techMoveSpeedCount = 0;

		freeBuildNullifier = false;

		// Each tech pod has a limit of 1. With count 0, GetRemainingCount returns 1 for each of
		// them.
		unitData [UNIT_TECHPODPACKETSPEED] = new UnitData(1, 10, 0);
		unitData [UNIT_TECHPODENERGYSTORAGE] = new UnitData(1, 10, 0);
		unitData [UNIT_TECHPODACSTORAGE] = new UnitData(1, 10, 0);
		unitData [UNIT_TECHPODFIRERANGE] = new UnitData(1, 50, 0);
		unitData [UNIT_TECHPODFIRERATE] = new UnitData(1, 75, 0);
		unitData [UNIT_TECHPODMOVESPEED] = new UnitData(1, 25, 0);

		// Reset tech limits to their defaults
		techLimits["TechEnergyStorage"] = -1;
		techLimits["TechACStorage"] = -1;
		techLimits["TechPacketSpeed"] = -1;
		techLimits["TechEnergyEfficiency"] = 10;
		techLimits["TechOreEfficiency"] = 10;
		techLimits["TechBuildSpeed"] = 10;
		techLimits["TechMoveSpeed"] = 5;
		techLimits["TechFireRate"] = 5;
		techLimits["TechFireRange"] = 5;

		allowSingularity = true;
	}
	
	/// <summary>
	/// Indexes the dictionary directly, so an unseeded key throws instead of returning a default.
	/// </summary>
	public static int GetPlayerUnitBuildCount(string unit){
		return playerUnitBuildCounts [unit];
	}
	public static int GetEnemyKilledCount(string unit){
		return enemyKilledCounts [unit];
	}
	/// <summary>
	/// Increments the tally and, outside edit mode, picks one achievement per call. The high tier
	/// wins once its threshold is reached, and otherwise the first tier is used. For Emitter, kills
	/// 1 through 19 unlock the first tier on every call, and kill 20 and later unlock the second.
	/// The tally still grows in edit mode.
	/// </summary>
	public static void IncrementEnemyKilledCount(string unit){
		enemyKilledCounts [unit]++;
		if (!GameSpace.GetEditMode()) {
			if (unit == UNIT_EMITTER) {
				if (enemyKilledCounts [unit] >= 20) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_109);
				} else if (enemyKilledCounts [unit] > 0) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_104);
				}
			} else if (unit == UNIT_SPORETOWER) {
				if (enemyKilledCounts [unit] >= 20) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_110);
				} else if (enemyKilledCounts [unit] > 0) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_105);
				}
			} else if (unit == UNIT_RUNNER) {
				if (enemyKilledCounts [unit] >= 500) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_111);
				} else if (enemyKilledCounts [unit] > 0) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_106);
				}
			} else if (unit == UNIT_RUNNERNEST) {
				if (enemyKilledCounts [unit] >= 10) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_112);
				} else if (enemyKilledCounts [unit] > 0) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_107);
				}
			} else if (unit == UNIT_AIREXCLUSION) {
				if (enemyKilledCounts [unit] >= 8) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_113);
				} else if (enemyKilledCounts [unit] > 0) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_108);
				}
			} else if (unit == UNIT_INHIBITOR) {
				if (enemyKilledCounts [unit] >= 100) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_120);
				} else if (enemyKilledCounts [unit] > 0) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_119);
				}
			}

		}
	}
	/// <summary>
	/// Works like IncrementEnemyKilledCount, but with per-unit build thresholds. For Collector,
	/// builds 1 to 299 unlock the first tier and build 300 and later unlock the second. For Numen
	/// the second tier starts at only 2 builds. An unseeded key such as CommandNode throws before
	/// the edit-mode check.
	/// </summary>
	public static void IncrementPlayerUnitBuildCount(string unit){
		playerUnitBuildCounts [unit]++;
		if (!GameSpace.GetEditMode()) {
			if (unit == UNIT_COLLECTOR) {
				if (playerUnitBuildCounts [unit] >= 300) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_66);
				} else if (playerUnitBuildCounts [unit] > 0) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_47);
				}
			} else if (unit == UNIT_RELAY) {
				if (playerUnitBuildCounts [unit] >= 100) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_67);
				} else if (playerUnitBuildCounts [unit] > 0) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_48);
				}
			} else if (unit == UNIT_REACTOR) {
				if (playerUnitBuildCounts [unit] >= 200) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_68);
				} else if (playerUnitBuildCounts [unit] > 0) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_49);
				}
			} else if (unit == UNIT_SHIELD) {
				if (playerUnitBuildCounts [unit] >= 25) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_69);
				} else if (playerUnitBuildCounts [unit] > 0) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_50);
				}
			} else if (unit == UNIT_OREMINE) {
				if (playerUnitBuildCounts [unit] >= 15) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_70);
				} else if (playerUnitBuildCounts [unit] > 0) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_51);
				}
			} else if (unit == UNIT_SIPHON) {
				if (playerUnitBuildCounts [unit] >= 20) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_71);
				} else if (playerUnitBuildCounts [unit] > 0) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_52);
				}
			} else if (unit == UNIT_TERP) {
				if (playerUnitBuildCounts [unit] >= 25) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_72);
				} else if (playerUnitBuildCounts [unit] > 0) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_53);
				}
			} else if (unit == UNIT_GUPPYPAD) {
				if (playerUnitBuildCounts [unit] >= 20) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_73);
				} else if (playerUnitBuildCounts [unit] > 0) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_54);
				}
			} else if (unit == UNIT_PULSECANNON) {
				if (playerUnitBuildCounts [unit] >= 50) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_74);
				} else if (playerUnitBuildCounts [unit] > 0) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_55);
				}
			} else if (unit == UNIT_MORTAR) {
				if (playerUnitBuildCounts [unit] >= 50) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_75);
				} else if (playerUnitBuildCounts [unit] > 0) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_56);
				}
			} else if (unit == UNIT_STRAFERPAD) {
				if (playerUnitBuildCounts [unit] >= 50) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_76);
				} else if (playerUnitBuildCounts [unit] > 0) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_57);
				}
			} else if (unit == UNIT_BOMBERPAD) {
				if (playerUnitBuildCounts [unit] >= 50) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_77);
				} else if (playerUnitBuildCounts [unit] > 0) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_58);
				}
			} else if (unit == UNIT_NULLIFIER) {
				if (playerUnitBuildCounts [unit] >= 20) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_78);
				} else if (playerUnitBuildCounts [unit] > 0) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_59);
				}
			} else if (unit == UNIT_SPRAYER) {
				if (playerUnitBuildCounts [unit] >= 50) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_79);
				} else if (playerUnitBuildCounts [unit] > 0) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_60);
				}
			} else if (unit == UNIT_BEAM) {
				if (playerUnitBuildCounts [unit] >= 50) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_80);
				} else if (playerUnitBuildCounts [unit] > 0) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_61);
				}
			} else if (unit == UNIT_SNIPER) {
				if (playerUnitBuildCounts [unit] >= 40) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_81);
				} else if (playerUnitBuildCounts [unit] > 0) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_62);
				}
			} else if (unit == UNIT_NUMEN) {
				if (playerUnitBuildCounts [unit] >= 2) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_82);
				} else if (playerUnitBuildCounts [unit] > 0) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_63);
				}
			} else if (unit == UNIT_BERTHA) {
				if (playerUnitBuildCounts [unit] >= 25) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_83);
				} else if (playerUnitBuildCounts [unit] > 0) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_64);
				}
			} else if (unit == UNIT_THOR) {
				if (playerUnitBuildCounts [unit] >= 5) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_84);
				} else if (playerUnitBuildCounts [unit] > 0) {
					CW3SteamAchievements.instance.UnlockAchievement (CW3SteamAchievements.Achievement.ACH_65);
				}
			}

		}

	} 

	/// <summary>
	/// Returns -1 when the key is missing, because the caught KeyNotFoundException falls through to
	/// the final return.
	/// </summary>
	public static int GetUnitLimit(string unit){
		try{
			UnitData u = unitData[unit];
			return u.limit;
		} catch(Exception) {
		}
		return -1;
	}

	/// <summary>
	/// Returns the stored cost, or 1 when the unit has no entry.
	/// </summary>
	public static int GetUnitCost(string unit, int projectedCount = 0){
		try {
			UnitData u = unitData[unit];
			return u.cost;
		} catch(Exception) {
		}
		return 1;
	}

	/// <summary>
	/// Returns 0 for an unknown unit.
	/// </summary>
	public static int GetUnitCount(string unit){
		try {
			UnitData u = unitData[unit];
			return u.count;
		} catch(Exception) {
		}
		return 0;
	}

	/// <summary>
	/// A negative limit yields int.MaxValue. Otherwise the result is limit minus count: Numen at
	/// limit 1 with count 1 gives 0. The result can be negative if the count exceeds the limit. An
	/// unknown unit gives 0, unlike GetUnitLimit, which gives -1 for the same key.
	/// </summary>
	public static int GetRemainingCount(string unit){
		try{
			UnitData u = unitData[unit];
			if(u.limit < 0){
				return int.MaxValue;
			}
			return (unitData[unit].limit - unitData[unit].count);
		} catch(Exception) {
		}
		return 0;
	}

	/// <summary>
	/// Changes only existing entries, then refreshes the build labels so displayed limits follow
	/// the change.
	/// </summary>
	public static void SetUnitLimit(string unit, int limit){
		try{
			if(unitData.ContainsKey(unit)){
				UnitData u = unitData[unit];
				u.limit = limit;
				unitData[unit] = u;
				BuildHandlers.UpdateBuildLabels();
			}
		} catch(Exception) {
		}
	}

	/// <summary>
	/// Like SetUnitLimit but also sets the cost. It does not refresh the build labels.
	/// </summary>
	public static void SetUnitData(string unit, int limit, int cost){
		try{
			if(unitData.ContainsKey(unit)){
				UnitData u = unitData[unit];
				u.limit = limit;
				u.cost = cost;
				unitData[unit] = u;
			}
		} catch(Exception) {
		}
	}

	/// <summary>
	/// Unlike SetUnitLimit, it does no ContainsKey check. A missing key throws on the read, which
	/// is caught, so nothing is added. No label refresh is done.
	/// </summary>
	public static void SetUnitCount(string unit, int count){
		try{
			UnitData u = unitData[unit];
			u.count = count;
			unitData[unit] = u;
		} catch(Exception) {
		}
	}

	/// <summary>
	/// Only a known unit reaches the label refresh. There is no check against the limit, so callers
	/// must consult GetRemainingCount before building.
	/// </summary>
	public static void IncrementUnitCount(string unit){
		try{
			UnitData u = unitData[unit];
			u.count = u.count + 1;
			unitData[unit] = u;
			BuildHandlers.UpdateBuildLabels();
		} catch(Exception) {
		}
	}

	/// <summary>
	/// The count has no floor, so an extra call takes it below zero and raises GetRemainingCount by
	/// one.
	/// </summary>
	public static void DecrementUnitCount(string unit){
		try{
			UnitData u = unitData[unit];
			u.count = u.count - 1;
			unitData[unit] = u;
			BuildHandlers.UpdateBuildLabels();
		} catch(Exception) {
		}
	}

	//***********  Storing and Loading XML data  ***********

	public static void WriteXML(XmlNode doc){
		// Each unitData entry becomes "key:limit:cost", for example "Reactor:-1:50". The live
		// count is not saved, and ReadXML keeps whatever count is already in memory.
		XmlElement settingsNode = XMLHelper.WriteNode(doc, "UnitSettings");
		string[] unitDataStrings = new string[UnitSettings.unitData.Count];
		int i = 0;
		foreach(KeyValuePair<string, UnitSettings.UnitData> k in UnitSettings.unitData){
			unitDataStrings[i++] = k.Key + ":" + k.Value.limit.ToString() + ":" + k.Value.cost.ToString();
		}
		XMLHelper.WriteNode(settingsNode, "unitData", unitDataStrings);
		XMLHelper.WriteNode(settingsNode, "fbn", freeBuildNullifier);
		
		// Loop for tech limits
		string[] techLimitStrings = new string[techLimits.Count];
		int j = 0;
		foreach(KeyValuePair<string, int> k in techLimits) {
			// Tech limits use ';' instead of ':', and ReadXML splits each list on its own
			// separator.
			techLimitStrings[j] = k.Key + ";" + k.Value.ToString();
			j++;
		}
		XMLHelper.WriteNode(settingsNode, "tlimits", techLimitStrings);
		XMLHelper.WriteNode(settingsNode, "sing", allowSingularity);

		// Short tag names pair with the same tags in ReadXML, so renaming one side breaks loading
		// of the other. Each lookup assumes Init seeded the key.
		XMLHelper.WriteNode(settingsNode, "pubc_COL", playerUnitBuildCounts[UNIT_COLLECTOR]);
		XMLHelper.WriteNode(settingsNode, "pubc_REL", playerUnitBuildCounts[UNIT_RELAY]);
		XMLHelper.WriteNode(settingsNode, "pubc_REA", playerUnitBuildCounts[UNIT_REACTOR]);
		XMLHelper.WriteNode(settingsNode, "pubc_SHI", playerUnitBuildCounts[UNIT_SHIELD]);
		XMLHelper.WriteNode(settingsNode, "pubc_ORE", playerUnitBuildCounts[UNIT_OREMINE]);
		XMLHelper.WriteNode(settingsNode, "pubc_SIP", playerUnitBuildCounts[UNIT_SIPHON]);
		XMLHelper.WriteNode(settingsNode, "pubc_TER", playerUnitBuildCounts[UNIT_TERP]);
		XMLHelper.WriteNode(settingsNode, "pubc_GUP", playerUnitBuildCounts[UNIT_GUPPYPAD]);
		XMLHelper.WriteNode(settingsNode, "pubc_PUL", playerUnitBuildCounts[UNIT_PULSECANNON]);
		XMLHelper.WriteNode(settingsNode, "pubc_MOR", playerUnitBuildCounts[UNIT_MORTAR]);
		XMLHelper.WriteNode(settingsNode, "pubc_STR", playerUnitBuildCounts[UNIT_STRAFERPAD]);
		XMLHelper.WriteNode(settingsNode, "pubc_BOM", playerUnitBuildCounts[UNIT_BOMBERPAD]);
		XMLHelper.WriteNode(settingsNode, "pubc_NUL", playerUnitBuildCounts[UNIT_NULLIFIER]);
		XMLHelper.WriteNode(settingsNode, "pubc_SPR", playerUnitBuildCounts[UNIT_SPRAYER]);
		XMLHelper.WriteNode(settingsNode, "pubc_BEA", playerUnitBuildCounts[UNIT_BEAM]);
		XMLHelper.WriteNode(settingsNode, "pubc_SNI", playerUnitBuildCounts[UNIT_SNIPER]);
		XMLHelper.WriteNode(settingsNode, "pubc_NUM", playerUnitBuildCounts[UNIT_NUMEN]);
		XMLHelper.WriteNode(settingsNode, "pubc_BER", playerUnitBuildCounts[UNIT_BERTHA]);
		XMLHelper.WriteNode(settingsNode, "pubc_THO", playerUnitBuildCounts[UNIT_THOR]);

		// "ekc_RUN" and "ekc_RUNN" differ only by a letter, so both must stay distinct on write
		// and read.
		XMLHelper.WriteNode(settingsNode, "ekc_EMI", enemyKilledCounts[UNIT_EMITTER]);
		XMLHelper.WriteNode(settingsNode, "ekc_SPO", enemyKilledCounts[UNIT_SPORETOWER]);
		XMLHelper.WriteNode(settingsNode, "ekc_RUN", enemyKilledCounts[UNIT_RUNNER]);
		XMLHelper.WriteNode(settingsNode, "ekc_RUNN", enemyKilledCounts[UNIT_RUNNERNEST]);
		XMLHelper.WriteNode(settingsNode, "ekc_AIR", enemyKilledCounts[UNIT_AIREXCLUSION]);
		XMLHelper.WriteNode(settingsNode, "ekc_INH", enemyKilledCounts[UNIT_INHIBITOR]);
		
	}

	/// <summary>
	/// Loads everything through ReadXML, then makes every unit unlimited with a count of 0, keeping
	/// its loaded cost.
	/// </summary>
	public static void PreTemporaryReadXML(XmlNode node){
		ReadXML (node);
		foreach(KeyValuePair<string, UnitSettings.UnitData> k in UnitSettings.unitData){
			UnitSettings.unitData[k.Key] = new UnitSettings.UnitData(-1, k.Value.cost, 0);
		}
	}

	public static void ReadXML(XmlNode node){
		// The absolute path is resolved from the node's document, so a save with no UnitSettings
		// section returns at once and leaves all current settings untouched.
		if (!XMLHelper.NodeExists (node, "/Game/UnitSettings")) {
			return;
		}
		XmlNode settingsNode = node.SelectSingleNode("/Game/UnitSettings");
		string[] unitDataStrings = XMLHelper.ReadStringArrayNode(settingsNode, "unitData");
		// A missing or unparsable limit falls back to -1 (unlimited) and a missing or bad cost
		// falls back to 1. The IndexOutOfRangeException from a short entry such as "Relay" is
		// caught too. Keys not already present are added as new entries.
		foreach(string s in unitDataStrings){
			string[] sSplit = s.Split(':');
			string u = sSplit[0];
			int lim;
			try {
				lim = int.Parse(sSplit[1]);
			} catch(Exception) {
				lim = -1;
			}
			int cost;
			try{
				cost = int.Parse(sSplit[2]);
			} catch(Exception){
				cost = 1;
			}
			int count = 0;
			// Only the live count carries over from memory, since the file holds just the limit
			// and cost.
			if(unitData.ContainsKey(u)){
				count = unitData[u].count;
			}
			unitData[u] = new UnitData(lim, cost, count);
		}
		freeBuildNullifier = XMLHelper.ReadBoolNode(settingsNode, "fbn");
		
		// One try block covers the whole list, so a bad number stops the loop. Entries before it
		// keep their new values, and the rest keep prior values. Pairs that do not split into
		// exactly two parts are skipped, and unknown names are added.
		try {
			if(XMLHelper.NodeExists(settingsNode, "tlimits")){
				string[] techLimitStrings = XMLHelper.ReadStringArrayNode(settingsNode, "tlimits");
				foreach(string s in techLimitStrings){
					string[] sSplit = s.Split(';');
					if(sSplit.Length == 2){
						techLimits[sSplit[0]] = int.Parse(sSplit[1]);
					}
				}
			}
		} catch(Exception){
			// Not housing these
		}
		// Sanity check - just dumping defaults in if the value is out of range
		if(!(techLimits["TechEnergyEfficiency"] >= 0)){
			// Out-of-range values reset to the default rather than to the nearest bound: -3
			// becomes 10, and 12 also becomes 10.
			techLimits["TechEnergyEfficiency"] = 10;
		}
		if(!(techLimits["TechEnergyEfficiency"] <= 10)){
			techLimits["TechEnergyEfficiency"] = 10;
		}
		if(!(techLimits["TechOreEfficiency"] >= 0)){
			techLimits["TechOreEfficiency"] = 10;
		}
		if(!(techLimits["TechOreEfficiency"] <= 10)){
			techLimits["TechOreEfficiency"] = 10;
		}
		if(!(techLimits["TechBuildSpeed"] >= 0)){
			techLimits["TechBuildSpeed"] = 10;
		}
		if(!(techLimits["TechBuildSpeed"] <= 10)){
			techLimits["TechBuildSpeed"] = 10;
		}
		// The movement and fire ceilings use a range of 0 to 5 with default 5, so a loaded value
		// of 7 becomes 5.
		if(!(techLimits["TechMoveSpeed"] >= 0)){
			techLimits["TechMoveSpeed"] = 5;
		}
		if(!(techLimits["TechMoveSpeed"] <= 5)){
			techLimits["TechMoveSpeed"] = 5;
		}
		if(!(techLimits["TechFireRate"] >= 0)){
			techLimits["TechFireRate"] = 5;
		}
		if(!(techLimits["TechFireRate"] <= 5)){
			techLimits["TechFireRate"] = 5;
		}
		if(!(techLimits["TechFireRange"] >= 0)){
			techLimits["TechFireRange"] = 5;
		}
		if(!(techLimits["TechFireRange"] <= 5)){
			techLimits["TechFireRange"] = 5;
		} 

		// These overwrite the in-memory tallies, so loading a save replaces the achievement
		// progress counted since Init.
		playerUnitBuildCounts[UNIT_COLLECTOR] = XMLHelper.ReadIntNode(settingsNode, "pubc_COL");
		playerUnitBuildCounts[UNIT_RELAY] = XMLHelper.ReadIntNode(settingsNode, "pubc_REL");
		playerUnitBuildCounts[UNIT_REACTOR] = XMLHelper.ReadIntNode(settingsNode, "pubc_REA");
		playerUnitBuildCounts[UNIT_SHIELD] = XMLHelper.ReadIntNode(settingsNode, "pubc_SHI");
		playerUnitBuildCounts[UNIT_OREMINE] = XMLHelper.ReadIntNode(settingsNode, "pubc_ORE");
		playerUnitBuildCounts[UNIT_SIPHON] = XMLHelper.ReadIntNode(settingsNode, "pubc_SIP");
		playerUnitBuildCounts[UNIT_TERP] = XMLHelper.ReadIntNode(settingsNode, "pubc_TER");
		playerUnitBuildCounts[UNIT_GUPPYPAD] = XMLHelper.ReadIntNode(settingsNode, "pubc_GUP");
		playerUnitBuildCounts[UNIT_PULSECANNON] = XMLHelper.ReadIntNode(settingsNode, "pubc_PUL");
		playerUnitBuildCounts[UNIT_MORTAR] = XMLHelper.ReadIntNode(settingsNode, "pubc_MOR");
		playerUnitBuildCounts[UNIT_STRAFERPAD] = XMLHelper.ReadIntNode(settingsNode, "pubc_STR");
		playerUnitBuildCounts[UNIT_BOMBERPAD] = XMLHelper.ReadIntNode(settingsNode, "pubc_BOM");
		playerUnitBuildCounts[UNIT_NULLIFIER] = XMLHelper.ReadIntNode(settingsNode, "pubc_NUL");
		playerUnitBuildCounts[UNIT_SPRAYER] = XMLHelper.ReadIntNode(settingsNode, "pubc_SPR");
		playerUnitBuildCounts[UNIT_BEAM] = XMLHelper.ReadIntNode(settingsNode, "pubc_BEA");
		playerUnitBuildCounts[UNIT_SNIPER] = XMLHelper.ReadIntNode(settingsNode, "pubc_SNI");
		playerUnitBuildCounts[UNIT_NUMEN] = XMLHelper.ReadIntNode(settingsNode, "pubc_NUM");
		playerUnitBuildCounts[UNIT_BERTHA] = XMLHelper.ReadIntNode(settingsNode, "pubc_BER");
		playerUnitBuildCounts[UNIT_THOR] = XMLHelper.ReadIntNode(settingsNode, "pubc_THO");

		enemyKilledCounts[UNIT_EMITTER] = XMLHelper.ReadIntNode(settingsNode, "ekc_EMI");
		enemyKilledCounts[UNIT_SPORETOWER] = XMLHelper.ReadIntNode(settingsNode, "ekc_SPO");
		enemyKilledCounts[UNIT_RUNNER] = XMLHelper.ReadIntNode(settingsNode, "ekc_RUN");
		enemyKilledCounts[UNIT_RUNNERNEST] = XMLHelper.ReadIntNode(settingsNode, "ekc_RUNN");
		enemyKilledCounts[UNIT_AIREXCLUSION] = XMLHelper.ReadIntNode(settingsNode, "ekc_AIR");
		enemyKilledCounts[UNIT_INHIBITOR] = XMLHelper.ReadIntNode(settingsNode, "ekc_INH");

		// Checked for existence first, so older saves without "sing" keep the current value.
		// Freshly initialised state holds true.
		if(XMLHelper.NodeExists(settingsNode, "sing")){
			allowSingularity = XMLHelper.ReadBoolNode(settingsNode, "sing");
		}
	}

}
