/*
 * Collects shared product constants and reads the running assembly's file version, which
 * FileVersionForDisplay shortens to a major.minor form, adding the third part only when it is not
 * zero.
 */
using System;

namespace LanveTec.EvneRex.ConflexDriver
{
	internal static class GlobalConstants
	{
		public const string OfficeCopyright = "© 2005-2022 Fabrikam Chemistry, Inc.  All rights reserved.";

		public const int OfficeVersionMajor = 21;

		public const string OfficeVersionMajorString = "21";

		// Hard-coded versions in the driver itself are error-prone.
		// Read the version off the assembly's file version instead.
		public static string FileVersion
		{
			get { return System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;  }
		}

		public static string FileVersionForDisplay
		{
			get
			{
				string[] versionParts = FileVersion.Split(new char[]{'.'});
				string shortVersion = null;
				if(versionParts.Length > 0)
				{
					shortVersion = versionParts[0];
					if(versionParts.Length > 1)
					{
						shortVersion = String.Format("{0}.{1}", shortVersion, versionParts[1]);
						if(versionParts.Length > 2 && versionParts[2] != "0")
						{
							shortVersion += String.Format(".{0}", versionParts[2]);
						}
					}
				}
				return shortVersion;
			}
		}
	}
}
