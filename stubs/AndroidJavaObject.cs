// Stand-in for Unity's AndroidJavaObject (the Android bridge; the AdMob plugin): a plain stand-in that records each call and prints it.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		// every call, "ClassName.Method(args)"; the constructor is "ClassName.<init>(args)"
		public static List<string> calls = new List<string>();

		readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			Record("<init>", args);
		}

		public void Call(string methodName, params object[] args) { Record(methodName, args); }
		public void CallStatic(string methodName, params object[] args) { Record(methodName, args); }

		void Record(string methodName, object[] args)
		{
			var parts = new List<string>();
			foreach (object a in args ?? new object[0])
				parts.Add(a == null ? "null" : a is string s ? "\"" + s + "\"" : a is bool b ? (b ? "true" : "false") : Convert.ToString(a, CultureInfo.InvariantCulture));
			string call = className + "." + methodName + "(" + string.Join(", ", parts) + ")";
			calls.Add(call);
			Console.Out.WriteLine("AdMob: " + call);
		}
	}
}
