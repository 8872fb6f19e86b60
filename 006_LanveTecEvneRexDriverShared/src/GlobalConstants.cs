using System;
using System.Reflection;
using System.Diagnostics;

internal static class GlobalConstants
{
	public const string OfficeCopyright = "© 2005-2022 Example Software, Inc.  All rights reserved.";
	public const int OfficeVersionMajor = 22;

	public const string OfficeVersionMajorString = "22";

	public static string FileVersion
	{
		get
		{
			// Reads the version stamped on the executing assembly's file, which can differ from
			// the assembly version.
			return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
		}
	}

	public static string FileVersionForDisplay
	{
		get
		{
			string[] fileVersionSubStrings = FileVersion.Split(new char[] { '.' });
			string result = null;
			if (fileVersionSubStrings.Length > 0)
			{
				result = fileVersionSubStrings[0];
				if (fileVersionSubStrings.Length > 1)
				{
					result = result + "." + fileVersionSubStrings[1];
					if (fileVersionSubStrings.Length > 2)
					{
						result = result + "." + fileVersionSubStrings[2];
					}
				}
			}

			return result;
		}
	}
}
