/// <summary>
/// The sector being played.
/// </summary>
public class SectorManager
{
	public static int ID;
}
