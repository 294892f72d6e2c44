using System.Collections;

/// <summary>
/// One configuration record read from a data file under Resources/Data: its key, id, attributes,
/// named child records and level rows (see DefinitionParser for the XML shape).
/// </summary>
public class Definition
{
    private Hashtable attributeMap = new Hashtable();
    private Hashtable childObjectMap = new Hashtable();
    private ArrayList levelArray = new ArrayList();

    public Definition()
    {
    }

    public Definition(string key)
    {
        Key = key;
    }

    public string Key { get; set; }

    public int Id { get; set; }

    public Hashtable AttributeMap
    {
        get { return attributeMap; }
        set { attributeMap = value; }
    }

    /// <summary>Named child records (e.g. "level_setting", "levelConfig").</summary>
    public Hashtable ChildObjectMap
    {
        get { return childObjectMap; }
    }

    /// <summary>ObjectLevelDefinition rows in level order: LevelArray[n - 1] is level n.</summary>
    public ArrayList LevelArray
    {
        get { return levelArray; }
    }

    /// <summary>The attribute as a string, or null when the record has none.</summary>
    public string GetAttributeValue(string key)
    {
        object value = attributeMap[key];
        return value == null ? null : value.ToString();
    }
}
