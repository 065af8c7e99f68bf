/// <summary>
/// The landing pad of the strafe drone.
/// </summary>
public class StrafeDroneLandingPadManager : LandingPadManager
{
	public override string GetUnitName()
	{
		return UnitSettings.UNIT_STRAFER;
	}
}
