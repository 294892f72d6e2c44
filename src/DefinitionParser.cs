/*
 * Parses an XML text once, in the constructor, into Definition records kept in file order. Each
 * top-level element becomes one record: Stage elements go through ReadStage, which reuses Read for
 * attributes and children and then adds the stage tables and waves, and all others go through Read
 * alone. Read calls itself for Child elements, so nested children follow the same rules.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Reads a configuration data file (Resources/Data/*.xml) into Definitions. Shape:
/// <code>
/// &lt;Definitions&gt;
///   &lt;Definition key="Hero1" id="1" maxLife="100"&gt;   attributes → AttributeMap ("id" also → Id)
///     &lt;Level num="1" maxLife="100"/&gt;              → LevelArray, in document order (LevelArray[n-1] is level n)
///     &lt;Child key="level_setting" a="b"&gt;...&lt;/Child&gt; → ChildObjectMap[key], read like a Definition
///     &lt;Attr name="1" value="1"/&gt;                  → AttributeMap[name] (names that are not XML names)
///   &lt;/Definition&gt;
///   &lt;Stage key="level001"&gt; ... &lt;Wave&gt;&lt;Army key="E01"/&gt;&lt;/Wave&gt; &lt;/Stage&gt;  → LevelDefinition (see Levels.xml)
/// &lt;/Definitions&gt;
/// </code>
/// </summary>
public class DefinitionParser
{
    /// <summary>
    /// Filled only by the constructor; Definitions hands out this same list, not a copy.
    /// </summary>
    private readonly List<Definition> definitions = new List<Definition>();

    public DefinitionParser(string xmlText)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xmlText);
        foreach (XmlNode node in doc.DocumentElement.ChildNodes)
        {
            XmlElement element = node as XmlElement;
            // Whitespace, text and comment nodes are not elements and are skipped, so only element
            // children become records.
            if (element == null)
                continue;
            definitions.Add(element.Name == "Stage" ? ReadStage(element) : Read(element, new Definition()));
        }
    }

    /// <summary>The top-level records in file order.</summary>
    public List<Definition> Definitions
    {
        get { return definitions; }
    }

    /// <summary>Number of top-level records in the file.</summary>
    public int GetTotalChildren()
    {
        return definitions.Count;
    }

    private static Definition Read(XmlElement element, Definition def)
    {
        // GetAttribute gives an empty string when there is no key attribute, so a keyless element
        // gets Key "" rather than null.
        def.Key = element.GetAttribute("key");
        foreach (XmlAttribute attribute in element.Attributes)
        {
            if (attribute.Name == "key")
                continue;
            def.AttributeMap[attribute.Name] = attribute.Value;
            // id is kept as text in AttributeMap and also parsed into Id; int.Parse throws on a
            // non-integer id such as "1a".
            if (attribute.Name == "id")
                def.Id = int.Parse(attribute.Value);
        }
        foreach (XmlNode node in element.ChildNodes)
        {
            XmlElement child = node as XmlElement;
            if (child == null)
                continue;
            // Other child names are ignored here; the Wave elements of a Stage are read by
            // ReadStage instead.
            switch (child.Name)
            {
            case "Level":
                Hashtable levelAttributes = new Hashtable();
                foreach (XmlAttribute attribute in child.Attributes)
                {
                    // num is left out of the table and passed on its own: <Level num="2"
                    // maxLife="120"/> gives num "2" with the table {maxLife: "120"}.
                    if (attribute.Name != "num")
                        levelAttributes[attribute.Name] = attribute.Value;
                }
                def.LevelArray.Add(new ObjectLevelDefinition(child.GetAttribute("num"), levelAttributes));
                break;
            case "Child":
                // With a repeated Child key, the last one wins.
                def.ChildObjectMap[child.GetAttribute("key")] = Read(child, new Definition());
                break;
            case "Attr":
                // Attr children are read after the element's own attributes, so an Attr with the
                // same name replaces that value.
                def.AttributeMap[child.GetAttribute("name")] = child.GetAttribute("value");
                break;
            }
        }
        return def;
    }

    private static LevelDefinition ReadStage(XmlElement element)
    {
        // Read fills and returns the instance it is given, so this cast always holds.
        LevelDefinition level = (LevelDefinition)Read(element, new LevelDefinition());
        // ToDictionary turns a null Definition into an empty dictionary.
        level.LevelSetting = ToDictionary(level.ChildObjectMap["level_setting"] as Definition);
        level.PresetSetting = ToDictionary(level.ChildObjectMap["preset_setting"] as Definition);
        level.PresetHero = ToDictionary(level.ChildObjectMap["preset_hero"] as Definition);
        level.PresetSkill = ToDictionary(level.ChildObjectMap["preset_skill"] as Definition);
        level.PresetArmy = ToDictionary(level.ChildObjectMap["preset_army"] as Definition);
        level.PresetItem = ToDictionary(level.ChildObjectMap["preset_item"] as Definition);
        foreach (KeyValuePair<string, string> pair in ToDictionary(level.ChildObjectMap["preset_type"] as Definition))
            level.PresetType[pair.Key] = (Preset)System.Enum.Parse(typeof(Preset), pair.Value);

        foreach (XmlNode node in element.ChildNodes)
        {
            XmlElement waveElement = node as XmlElement;
            if (waveElement == null || waveElement.Name != "Wave")
                continue;
            ArrayList armyList = new ArrayList();
            foreach (XmlNode armyNode in waveElement.ChildNodes)
            {
                XmlElement army = armyNode as XmlElement;
                if (army != null && army.Name == "Army")
                    armyList.Add(Read(army, new Definition()));
            }
            string interval = waveElement.GetAttribute("interval");
            level.WaveList.Add(new WaveDefinition(
                armyList,
                interval.Length == 0 ? 0f : float.Parse(interval, System.Globalization.CultureInfo.InvariantCulture),
                waveElement.GetAttribute("critical") == "1"));
        }
        return level;
    }

    private static Dictionary<string, string> ToDictionary(Definition def)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();
        if (def != null)
        {
            foreach (DictionaryEntry entry in def.AttributeMap)
                result[(string)entry.Key] = entry.Value.ToString();
        }
        return result;
    }
}
