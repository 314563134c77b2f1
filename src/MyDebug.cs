using UnityEngine;

/// <summary>
/// The game's log: writes to the engine's log, the coloured variants tagged with their colour.
/// </summary>
public static class MyDebug
{
	public static void Log(object message)
	{
		Debug.Log(message);
	}

	public static void LogBlue(object message)
	{
		Debug.Log("<color=blue>" + message + "</color>");
	}

	public static void LogGreen(object message)
	{
		Debug.Log("<color=green>" + message + "</color>");
	}

	public static void LogRed(object message)
	{
		Debug.Log("<color=red>" + message + "</color>");
	}

	public static void LogWhite(object message)
	{
		Debug.Log("<color=white>" + message + "</color>");
	}
}
