// TrackMATAction stands in for the MAT analytics call: it only prints the event.
using UnityEngine;

public class LYUtil
{
    public static string GetPersistentDataPath()
    {
        return Application.persistentDataPath;
    }

    public static void TrackMATAction(int action_id)
    {
        Debug.Log("[MAT] action " + action_id);
    }
}
