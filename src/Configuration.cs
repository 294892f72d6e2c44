using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the Manager's configuration components. Each one reads its records from one data file
/// under Resources/Data (DataPath, loaded with Resources.Load as a TextAsset) on first use, so
/// lookups work whenever they are made, also before or during Awake.
/// </summary>
public class Configuration : MonoBehaviour
{
    private DefinitionParser parser;
    private Dictionary<string, Definition> definitionMap;

    /// <summary>Resources path of the data file, e.g. "Data/Heroes".</summary>
    protected virtual string DataPath
    {
        get { return null; }
    }

    protected DefinitionParser Parser
    {
        get
        {
            EnsureLoaded();
            return parser;
        }
    }

    /// <summary>Every record of the data file, in file order.</summary>
    protected List<Definition> Definitions
    {
        get { return Parser.Definitions; }
    }

    private void EnsureLoaded()
    {
        if (parser != null)
            return;
        TextAsset asset = Resources.Load(DataPath) as TextAsset;
        parser = new DefinitionParser(asset.text);
        definitionMap = new Dictionary<string, Definition>();
        foreach (Definition def in parser.Definitions)
            definitionMap[def.Key] = def;
    }

    /// <summary>The record with this key, or null.</summary>
    public Definition GetDefinitionByInternalKey(string key)
    {
        EnsureLoaded();
        Definition def;
        return key != null && definitionMap.TryGetValue(key, out def) ? def : null;
    }

    /// <summary>
    /// The row of level <paramref name="level"/> (1-based) of the record. Level -1 stands for an
    /// entry not bought yet: a row numbered "-1" that carries the record's own (base) attributes.
    /// Null for an unknown key or a level outside the record's rows.
    /// </summary>
    public ObjectLevelDefinition GetSpecificLevel(string key, int level)
    {
        Definition def = GetDefinitionByInternalKey(key);
        if (def == null)
            return null;
        if (level == -1)
            return new ObjectLevelDefinition("-1", (Hashtable)def.AttributeMap.Clone());
        if (level < 1 || level > def.LevelArray.Count)
            return null;
        return (ObjectLevelDefinition)def.LevelArray[level - 1];
    }

    /// <summary>The records whose attribute <paramref name="name"/> equals <paramref name="value"/>.</summary>
    protected ArrayList Select(string name, string value)
    {
        ArrayList result = new ArrayList();
        foreach (Definition def in Definitions)
        {
            if (def.GetAttributeValue(name) == value)
                result.Add(def);
        }
        return result;
    }
}
