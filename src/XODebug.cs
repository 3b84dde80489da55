using UnityEngine;

/// <summary>
/// Ghi log qua Debug; Log(message, color) tô màu message bằng thẻ rich text.
/// </summary>
public static class XODebug
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void Log(string message, string hexColor)
    {
        Debug.Log("<color=" + hexColor + ">" + message + "</color>");
    }

    public static void LogWarning(string message)
    {
        Debug.LogWarning(message);
    }

    public static void LogError(string message)
    {
        Debug.LogError(message);
    }
}
