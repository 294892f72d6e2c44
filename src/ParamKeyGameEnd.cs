/// <summary>Keys of the PVP game-end data (read back with byte keys).</summary>
public static class ParamKeyGameEnd
{
    public const byte PlayerWinLose = 0;
    public const byte PVPAwardPoint = 1;
}
