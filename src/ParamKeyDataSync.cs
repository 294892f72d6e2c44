/// <summary>
/// Keys of the PVP match data (read back with byte keys): DataSync carries the host's match state
/// (GameData, a GameDataDTO) or a client's summon (Summon, the unit's sync key); HeroMove carries
/// the client's hero direction (MoveDirection, as its number).
/// </summary>
public static class ParamKeyDataSync
{
    public const byte GameData = 0;
    public const byte Summon = 1;
    public const byte MoveDirection = 2;
}
