/*
 * Wraps Unity logging; calls compile away unless the debuglogging symbol is defined.
 */
using UnityEngine;
using System.Diagnostics;

public class Logger : MonoBehaviour 
{
	[Conditional("debuglogging")]
	public static void Debug(string message)
	{
		UnityEngine.Debug.Log(message);
	}
	
	[Conditional("debuglogging")]
	public static void Warn(string message)
	{
		UnityEngine.Debug.LogWarning(message);
	}
}
