/// <summary>
/// The landing pad of the bomber drone.
/// </summary>
public class BomberDroneLandingPadManager : LandingPadManager
{
	public override string GetUnitName()
	{
		return UnitSettings.UNIT_BOMBER;
	}
}
