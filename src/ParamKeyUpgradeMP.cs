/// <summary>
/// Keys of the MP upgrade request/response data. int, as MPGenerator looks up the host flag with
/// the literal key 0.
/// </summary>
public static class ParamKeyUpgradeMP
{
    public const int IsHostUpgrade = 0;
    public const int MPDataSyncData = 1;
    public const int UpgradeSuccess = 2;
    public const int MPData = 3;
}
