using System;
using System.Reflection;
using System.Diagnostics;

internal static class GlobalConstants
{
	static public string FileVersion { get { return FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion; } }
	static public string FileVersionForDisplay { get { var version = FileVersion.Split('.'); string ret = null; if (version.Length > 0) { ret = version[0]; if (version.Length > 1) { ret += "." + version[1]; if (version.Length > 2) { ret += "." + version[2]; } } } return ret; } }

	public const string OfficeCopyright = "© 2005-2022 GalleVan Informatics, Inc.  All rights reserved.";
	public const int OfficeVersionMajor = 22;
	public const string OfficeVersionMajorString = "22";
}
