/// <summary>
/// Four thumbnail kinds: text, image, audio, and a custom value.
/// </summary>
public enum AchievementThumbnailType
{
    Text,
    Image,
    Audio,
    CUSTOM,
}
