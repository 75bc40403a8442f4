// Stand-in for Unity 4.x's mobile-only types: Handheld and the Java bridge (AndroidJNI,
// AndroidJavaObject, AndroidJavaClass). There is no Java side here: objects can be made, calls do
// nothing and return default values, GetStatic of an object gives an empty AndroidJavaObject.
// So billing and sign-in plug-ins never answer (nothing is ever paid).
using System;

namespace UnityEngine
{
	public static class Handheld
	{
		public static void Vibrate() { }
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread() { return 0; }
	}

	public class AndroidJavaObject : IDisposable
	{
		readonly string m_ClassName;

		public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }

		public void Call(string methodName, params object[] args) { }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
		public FieldType GetStatic<FieldType>(string fieldName)
		{
			if (typeof(FieldType) == typeof(AndroidJavaObject)) return (FieldType)(object)new AndroidJavaObject("java.lang.Object");
			return default(FieldType);
		}

		public void Dispose() { }

		public override string ToString() { return m_ClassName; }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
