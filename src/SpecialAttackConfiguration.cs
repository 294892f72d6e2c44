using System.Collections.Generic;

/// <summary>
/// The heroes' special attacks (Resources/Data/Skills.xml), each tied to its hero by the "hero"
/// attribute. A skill hits up to KEY_ATTACK_DAMAGE.Length times: the damage of part i is the level
/// attribute KEY_ATTACK_DAMAGE[i], its number of hits the skill attribute KEY_ATTACK_HIT_COUNT[i].
/// </summary>
public class SpecialAttackConfiguration : Configuration
{
    public readonly string[] KEY_ATTACK_DAMAGE = { "attackDamage", "attackDamage2" };
    public readonly string[] KEY_ATTACK_HIT_COUNT = { "hitCount", "hitCount2" };

    protected override string DataPath
    {
        get { return "Data/Skills"; }
    }

    public List<Definition> GetHeroSPList(string heroKey)
    {
        return Select("hero", heroKey).ArrayToList();
    }
}
