/// <summary>
/// Keys of the MP upgrade request/response data. int, as MPGenerator looks up the host flag with
/// an int key. The host's response to a client's request carries the upgrade's result under
/// IsHostUpgrade and the client's new MP data under MPDataSyncData, where MPButton reads them.
/// </summary>
public static class ParamKeyUpgradeMP
{
    public const int IsHostUpgrade = 0;
    public const int MPDataSyncData = 1;
}
