/// <summary>Achievements (Resources/Data/Achievements.xml).</summary>
public class AchievementConfiguration : Configuration
{
    /// <summary>
    /// Resolved under Resources without extension; records load on first lookup.
    /// </summary>
    protected override string DataPath
    {
        get { return "Data/Achievements"; }
    }
}
