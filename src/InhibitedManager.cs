using System.Collections.Generic;


/// <summary>
/// Which star systems still have their inhibitor, recorded by sector. A system never recorded is
/// still inhibited.
/// </summary>
public static class InhibitedManager
{
	// Sector ID to star system GUID to its inhibited flag.
	public static Dictionary<string, Dictionary<string, bool>> inhibited = new Dictionary<string, Dictionary<string, bool>>();
	
	public static void SetInhibited(string guid, bool flag)
	{
		GetSector(SectorManager.ID.ToString())[guid] = flag;
	}
	
	public static bool GetInhibited(string guid)
	{
		bool flag;
		return !GetSector(SectorManager.ID.ToString()).TryGetValue(guid, out flag) || flag;
	}
	
	/// <summary>
	/// How many of the sector's systems are recorded as no longer inhibited.
	/// </summary>
	public static int GetInhibitedCount(string sector)
	{
		int count = 0;
		foreach(bool flag in GetSector(sector).Values)
		{
			if(!flag)
			{
				count++;
			}
		}
		return count;
	}
	
	private static Dictionary<string, bool> GetSector(string sector)
	{
		if(!inhibited.ContainsKey(sector))
		{
			inhibited[sector] = new Dictionary<string, bool>();
		}
		return inhibited[sector];
	}
}
