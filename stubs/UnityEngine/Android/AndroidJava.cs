// Stand-in for the Unity engine: the Android Java bridge. There is no Java VM here: an object keeps
// its class name, a call hands a runnable argument on (run at once, as on the UI thread) and answers
// a new bridge object where one is asked for, else the default value.
using System;
using System.Linq;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args)
		{
			ClassName = className;
		}

		public string ClassName { get; private set; }

		static T Answer<T>(string name, object[] args)
		{
			foreach (AndroidJavaRunnable runnable in args.OfType<AndroidJavaRunnable>())
				runnable();
			return typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) ? (T)(object)new AndroidJavaObject(name) : default(T);
		}

		public void Call(string methodName, params object[] args)
		{
			Answer<object>(methodName, args);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return Answer<T>(methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return Answer<T>(methodName, args);
		}

		public T GetStatic<T>(string fieldName)
		{
			return Answer<T>(fieldName, new object[0]);
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
