using UnityEngine;

public enum CB_LOG_TYPE
{
    IAP,
}

/// <summary>
/// The game's debug log and its per-category log.
/// </summary>
public class LogManager
{
    public static void DebugLog(string log)
    {
        Debug.Log("[DebugLog] " + log);
    }

    public static void CBLog(CB_LOG_TYPE type, string log)
    {
        Debug.Log("[CBLog " + type + "] " + log);
    }
}
