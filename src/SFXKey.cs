/// <summary>Indexes of sound effects in the scene's SoundControl.</summary>
public static class SFXKey
{
    public const int LevelUp = 0;
}
