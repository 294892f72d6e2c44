using System.Collections;

/// <summary>
/// One level row of a Definition: its level number ("-1" for an entry not yet bought) and the
/// attributes that hold at that level.
/// </summary>
public class ObjectLevelDefinition
{
    private string levelNum;
    private Hashtable attributeMap;

    public ObjectLevelDefinition(string levelNum, Hashtable attributeMap)
    {
        this.levelNum = levelNum;
        this.attributeMap = attributeMap;
    }

    public string LevelNum
    {
        get { return levelNum; }
    }

    public string GetAttributeValue(string key)
    {
        object value = attributeMap[key];
        return value == null ? null : value.ToString();
    }

    public bool HasAttribute(string key)
    {
        return attributeMap.ContainsKey(key);
    }
}
