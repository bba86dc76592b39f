/*
 * Forwards every message unchanged to Unity's Debug log, warning or error output.
 */
using UnityEngine;

public class SMDebug {

	public static void Log(string message)
	{
		Debug.Log(message);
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
