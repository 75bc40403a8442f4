// Stand-in for Unity 4.x's enums and script attributes used by the game and the other stand-ins.
// Values follow Unity's numbering; attributes are metadata only.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unity's HideFlags also has None, HideInHierarchy, HideInInspector, NotEditable and
	/// HideAndDontSave; this stub declares only DontSave, so code naming the others won't compile.
	/// </summary>
	public enum HideFlags
	{
		DontSave = 4
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public enum LogType
	{
		Exception = 4
	}

	public enum DeviceType
	{
		Desktop = 3
	}

	public enum ThreadPriority
	{
		Low = 0
	}

	public enum ScreenOrientation
	{
		LandscapeLeft = 3,
		AutoRotation = 5
	}

	public enum AndroidActivityIndicatorStyle
	{
		Small = 2
	}

	public enum TouchPhase
	{
		Began = 0,
		Ended = 3,
		Canceled = 4
	}

	public enum KeyCode
	{
		Escape = 27
	}

	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public enum ScaleMode
	{
		StretchToFill = 0,
		ScaleAndCrop = 1
	}

	public enum TextAnchor
	{
		UpperLeft = 0
	}

	public enum TextureFormat
	{
		RGBA32 = 4,
		ARGB32 = 5
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { componentMenu = menuName; }
		public string componentMenu { get; private set; }
	}

	public sealed class HideInInspector : Attribute
	{
	}

	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}
}
