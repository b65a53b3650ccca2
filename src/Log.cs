using UnityEngine;

/// <summary>
/// The game's logger: Debug lines and Error lines go to the engine log.
/// </summary>
public static class Log
{
    public static void Debug(object message)
    {
        UnityEngine.Debug.Log(message);
    }

    public static void Error(object message)
    {
        UnityEngine.Debug.LogError(message);
    }
}
