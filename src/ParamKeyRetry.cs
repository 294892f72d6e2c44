/// <summary>Key of the PVP retry data (read back with a byte key).</summary>
public static class ParamKeyRetry
{
    public const byte Retry = 0;
}
