using System.Collections;

/// <summary>
/// Store packages (Resources/Data/Packages.xml); packageType is a PackageType name. The host gives
/// the Muneris store stand-in its product data from these packages, as the store's catalogue.
/// </summary>
public class PackageConfiguration : Configuration
{
    public enum PackageType
    {
        Gem,
        Coin,
        LimitedTime
    }

    protected override string DataPath
    {
        get { return "Data/Packages"; }
    }

    public ArrayList GetGemPackageList()
    {
        return GetPackageListByType(PackageType.Gem);
    }

    public ArrayList GetCoinPackageList()
    {
        return GetPackageListByType(PackageType.Coin);
    }

    public ArrayList GetPackageListByType(PackageType type)
    {
        return Select("packageType", type.ToString());
    }
}
