using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// The build menu's handlers.
/// </summary>
public class BuildHandlers
{
	/// <summary>
	/// Unit name to the label of its build button, filled by the build menu.
	/// </summary>
	public static Dictionary<string, UILabel> buildLabels = new Dictionary<string, UILabel>();
	
	/// <summary>
	/// Each label shows how many more of its unit may be built, or nothing for an unlimited unit.
	/// </summary>
	public static void UpdateBuildLabels()
	{
		foreach(KeyValuePair<string, UILabel> buildLabel in buildLabels)
		{
			if(UnitSettings.GetUnitLimit(buildLabel.Key) < 0)
			{
				buildLabel.Value.text = string.Empty;
			}
			else
			{
				buildLabel.Value.text = UnitSettings.GetRemainingCount(buildLabel.Key).ToString();
			}
		}
	}
}
