/// <summary>
/// The status icons that GameManager.SetStatusIcon shows.
/// </summary>
public enum STATUS_SPRITES
{
    NEUTRAL, HAPPY, ANXIOUS
}
