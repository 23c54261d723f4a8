/*
 * Passes error messages on to Unity's Debug.LogError unchanged.
 */
using UnityEngine;

public class Debuger
{
    public static void LogError(string message)
    {
        Debug.LogError(message);
    }
}
