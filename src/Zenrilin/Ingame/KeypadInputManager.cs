using Zenrilin.Model;

namespace Zenrilin.Ingame
{
	/// <summary>
	/// Pad kinds of the keypad input. CLEAR is a plain pad with nothing special on it.
	/// </summary>
	public static class KeypadInputManager
	{
		public static class Pad
		{
			public const PadType CLEAR = PadType.NORMAL;
		}
	}
}
