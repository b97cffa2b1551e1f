// Stand-in for Unity's UnityEngine.Debug (the engine is not on this machine): each message goes to Host.log and standard error.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Write("Log: ", message); }
		/// <summary>
		/// The context object is ignored here, unlike Unity, which links the message to that object
		/// in the Editor.
		/// </summary>
		public static void Log(object message, Object context) { Write("Log: ", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Error: ", exception); }
		public static void LogException(Exception exception, Object context) { Write("Error: ", exception); }

		static void Write(string prefix, object message)
		{
			string line = prefix + (message == null ? "Null" : message.ToString());
			Host.log.Add(line);
			Console.Error.WriteLine(line);
		}
	}
}
