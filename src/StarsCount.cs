/// <summary>
/// Two counters shared by all code: blocks in level, seconds passed.
/// </summary>
public static class StarsCount
{
	public static int BlocksInCurrentLevel;
	public static int SecondPassed;
}
