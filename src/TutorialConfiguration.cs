/// <summary>Tutorial data (Resources/Data/Tutorial.xml).</summary>
public class TutorialConfiguration : Configuration
{
    /// <summary>
    /// Resources path of the tutorial data, given without its file extension.
    /// </summary>
    protected override string DataPath
    {
        get { return "Data/Tutorial"; }
    }
}
