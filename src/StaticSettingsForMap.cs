/// <summary>
/// Shared flag for a map game, plus that game's size.
/// </summary>
public static class StaticSettingsForMap
{
	public static bool MapGame;
	public static float size;
}
