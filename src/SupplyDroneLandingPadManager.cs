/// <summary>
/// The landing pad of the supply drone.
/// </summary>
public class SupplyDroneLandingPadManager : LandingPadManager
{
	public override string GetUnitName()
	{
		return UnitSettings.UNIT_GUPPY;
	}
}
