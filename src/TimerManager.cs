/// <summary>
/// The game clock.
/// </summary>
public class TimerManager
{
    // Game time in seconds (Unix time).
    public static long GameTime()
    {
        return System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }
}
