using System;
using System.Diagnostics;
using System.Reflection;

internal static class GlobalConstants
{
	public static string FileVersion
	{
		get
		{
			FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
			return versionInfo.FileVersion;
		}
	}

	public static string FileVersionForDisplay
	{
		get
		{
			string[] versions = FileVersion.Split(new char[] { '.' });
			string versionForDisplay = null;
			if (versions.Length > 0)
			{
				versionForDisplay = versions[0];
				if (versions.Length > 1)
				{
					versionForDisplay += "." + versions[1];
					if (versions.Length > 2)
					{
						versionForDisplay += "." + versions[2];
					}
				}
			}
			return versionForDisplay;
		}
	}

	public const string OfficeCopyright = "© 2005-2022 " + "GalleVan Informatics, Inc." + "  All rights reserved.";
	public const string OfficeVersionMajorString = "22";
	public const int OfficeVersionMajor = 22;
}
