using System.Collections.Generic;


/// <summary>
/// The player's stats and achievements. They are kept in memory: nothing here names a store
/// behind them.
/// </summary>
public class CW3SteamAchievements
{
	public static CW3SteamAchievements instance = new CW3SteamAchievements();
	
	public enum Achievement
	{
		ACH_17, ACH_18,
		ACH_47, ACH_48, ACH_49, ACH_50, ACH_51, ACH_52, ACH_53, ACH_54, ACH_55, ACH_56,
		ACH_57, ACH_58, ACH_59, ACH_60, ACH_61, ACH_62, ACH_63, ACH_64, ACH_65,
		ACH_66, ACH_67, ACH_68, ACH_69, ACH_70, ACH_71, ACH_72, ACH_73, ACH_74, ACH_75,
		ACH_76, ACH_77, ACH_78, ACH_79, ACH_80, ACH_81, ACH_82, ACH_83, ACH_84,
		ACH_104, ACH_105, ACH_106, ACH_107, ACH_108,
		ACH_109, ACH_110, ACH_111, ACH_112, ACH_113,
		ACH_119, ACH_120, ACH_131
	}
	
	public class Stat
	{
		public int val;
	}
	
	public Dictionary<string, Stat> stats = new Dictionary<string, Stat>();
	public Dictionary<Achievement, uint> progress = new Dictionary<Achievement, uint>();
	public HashSet<Achievement> unlocked = new HashSet<Achievement>();
	
	/// <summary>
	/// The named stat; a new stat starts at 0.
	/// </summary>
	public Stat GetStat(string name)
	{
		if(!this.stats.ContainsKey(name))
		{
			this.stats[name] = new Stat();
		}
		return this.stats[name];
	}
	
	public void SetStat(string name, int value)
	{
		this.GetStat(name).val = value;
	}
	
	public int AddToStat(string name, int amount)
	{
		return this.GetStat(name).val += amount;
	}
	
	/// <summary>
	/// Records the progress; reaching max unlocks the achievement.
	/// </summary>
	public void SetAchievementProgress(Achievement achievement, uint current, uint max)
	{
		this.progress[achievement] = current;
		if(current >= max)
		{
			this.UnlockAchievement(achievement);
		}
	}
	
	public void UnlockAchievement(Achievement achievement)
	{
		this.unlocked.Add(achievement);
	}
}
