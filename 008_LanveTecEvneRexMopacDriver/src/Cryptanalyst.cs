using System;

namespace LanveTec.EvneRex.MopacDriver
{
	/// <summary>
	/// Encodes the token handed to the engine on its command line.
	/// </summary>
	internal static class Cryptanalyst
	{
		/// <summary> The value as eight hexadecimal digits. </summary>
		public static string Encrypt(UInt32 value)
		{
			return value.ToString("X8");
		}
	}
}
