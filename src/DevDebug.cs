/*
 * Exposes static logging methods whose bodies are empty, so each call compiles but writes nothing.
 */
using UnityEngine;

public class DevDebug : MonoBehaviour
{
    public static void Log(string logString)
    {
    }

    public static void LogError(string logString)
    {
    }

    public static void LogErrorDralara(string logString)
    {
    }

    public static void LogDralara(string logString)
    {
    }
}
