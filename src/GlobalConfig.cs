/// <summary>Game-wide constants.</summary>
public static class GlobalConfig
{
    /// <summary>The keys of the playable heroes.</summary>
    public static string[] HERO_NAME = { "Hero1", "Hero2", "Hero3" };
}
