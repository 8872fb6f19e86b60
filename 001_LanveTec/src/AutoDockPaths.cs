/*
 * Finds where the AutoDock and AutoGrid executables and the AutoDockTools utility scripts are
 * installed, and caches the result in static fields that all callers share. isAutoDockPresent is
 * the entry point. On its first call it builds ReleaseVersion from the version numbers and runs
 * setPaths. setPaths reads the folders from a per-version key under HKEY_CURRENT_USER; when that
 * key is absent, it probes default locations and records them in the registry. After that first
 * pass PATHREFRESH stays false, so later calls only re-test that the cached files and folder still
 * exist.
 */
using System;
using System.Linq;
using System.IO;
using Microsoft.Win32;

namespace LanveTec
{
    public static class AutoDockPaths
    {
        private static string adExeFd_PATH=null ;
        private static String adtFd_PATH = null ;
        private static string adt_scriptPATH = null;
        private static string AUTODOCKEXE = "autodock4.exe";
        private static string AUTOGRIDEXE = "autogrid4.exe";

        private static string MGLTOOLS = "MGLTools 1.5.4";
        /// <summary>
        /// Starts with a backslash, so it is appended by plain concatenation; Path.Combine would
        /// treat it as rooted and drop the tools folder in front of it.
        /// </summary>
        private static string MGLSCRIPTSFOLDER = "\\MGLToolsPckgs\\AutoDockTools\\Utilities24\\";
        
        /// <summary>
        /// These setters do not rebuild AUTODOCKEXEPath or AUTOGRIDEXEPath, and isAutoDockPresent
        /// tests those full paths, not the folder properties.
        /// </summary>
        public static string AutoDockExeFolder_PATH { get { return adExeFd_PATH ; } set { adExeFd_PATH = value; } }
        public static string AutoDockToolsFolder_PATH { get { return adtFd_PATH; } set { adtFd_PATH = value; } }
        public static string AutoDockToolsScripts_PATH { get { return adt_scriptPATH; } set { adt_scriptPATH = value; } }

        public static string AUTODOCKEXEPath = null;
        public static string AUTOGRIDEXEPath = null;

        /// <summary>
        /// True until setPaths has run once, whether or not it found anything.
        /// </summary>
        public static bool PATHREFRESH = true;
        public static string ReleaseVersion = null;
        public static string regAutodockKey = null;
        public static string regAutodockExeKey = "EXEPath";
        public static string regAutodockToolsKey = "TOOLSPath";

        private static void setPaths()
        {
            if (ReleaseVersion == null) return;
            // Each ReleaseVersion gets its own key, e.g. "12.0" gives a key ending in
            // ChemBio3D\12.0\AutoDock.
            regAutodockKey = @"Software\LanveTec\ChemBio3D\" + ReleaseVersion + @"\AutoDock";

            String regAutodockExeKey = "EXEPath";
            String regAutodockToolsKey = "TOOLSPath";
            
            try
            {
                RegistryKey rKey = Registry.CurrentUser.OpenSubKey(regAutodockKey);
                if (rKey != null) //Installed properly
                {
                    AutoDockExeFolder_PATH = (String)rKey.GetValue(regAutodockExeKey);
                    AutoDockToolsFolder_PATH = (String)rKey.GetValue(regAutodockToolsKey);
                    AutoDockToolsScripts_PATH = (AutoDockToolsFolder_PATH + MGLSCRIPTSFOLDER);
                    AUTODOCKEXEPath = Path.Combine(AutoDockExeFolder_PATH, AUTODOCKEXE);
                    AUTOGRIDEXEPath = Path.Combine(AutoDockExeFolder_PATH, AUTOGRIDEXE);
                    rKey.Close();
                }
                else //Not installed properly
                {
                    // Fallback: the executables are expected in the Windows system folder and the
                    // tools under Program Files\MGLTools 1.5.4.
                    Object programFilesPath = Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);
                    try
                    {
                        String ADExeFolder_PATH = Environment.GetFolderPath(System.Environment.SpecialFolder.System);
                        String ADToolsFolder_PATH = Path.Combine(programFilesPath.ToString(), MGLTOOLS);
                        String autodockExePath = Path.Combine(ADExeFolder_PATH, AUTODOCKEXE);
                        String autogridExePath = Path.Combine(ADExeFolder_PATH, AUTOGRIDEXE);
                        String scriptFolderPath = (ADToolsFolder_PATH + MGLSCRIPTSFOLDER);
                        Boolean check = false;
                        // The script folder counts as installed only with more than seven files in
                        // it, e.g. eight files pass and seven fail.
                        if (Directory.Exists(scriptFolderPath) && Directory.GetFiles(scriptFolderPath).Count() > 7) check = true;
                        if (File.Exists(autodockExePath) && File.Exists(autogridExePath))
                        {
                            if (check == true)
                            {
                                // The probed locations are saved only when both executables and
                                // the script folder pass, so the next lookup takes the registry
                                // branch.
                                rKey = Registry.CurrentUser.CreateSubKey(regAutodockKey);
                                if (rKey != null)
                                {
                                    rKey.SetValue(regAutodockExeKey, ADExeFolder_PATH);
                                    rKey.SetValue(regAutodockToolsKey, ADToolsFolder_PATH);
                                    rKey.Close();

                                    AutoDockExeFolder_PATH = ADExeFolder_PATH;
                                    AutoDockToolsFolder_PATH = ADToolsFolder_PATH;
                                    AutoDockToolsScripts_PATH = scriptFolderPath;
                                    AUTODOCKEXEPath = autodockExePath;
                                    AUTOGRIDEXEPath = autogridExePath;
                                }
                            }
                        }
                    }
                    catch
                    {

                    }
                }
            }
            catch (Exception)
            {

            }
            // Reached after success and after a swallowed exception alike, so a failed lookup is
            // not retried on later calls.
            PATHREFRESH = false;
        }
        public static bool isAutoDockPresent(int chem3DVersionMajor,int chem3DVersionMinor)
        {
            if(PATHREFRESH)
            {
                if(ReleaseVersion == null)
                {
                    // Only the first version passed is kept; a call with other numbers reuses it.
                    ReleaseVersion = chem3DVersionMajor.ToString () + "." + chem3DVersionMinor.ToString () ;
                }
                setPaths();
            }
            // Returns false when setPaths found nothing, before touching the file system.
            if (AUTODOCKEXEPath == null || AUTOGRIDEXEPath == null || adt_scriptPATH == null) return false;
            Boolean check = false;
            // Same tests as the fallback branch, rerun on every call so an install removed after
            // the first lookup is noticed.
            if (Directory.Exists(adt_scriptPATH) && Directory.GetFiles(adt_scriptPATH).Count() > 7) check = true;
            if (File.Exists(AUTODOCKEXEPath) && File.Exists(AUTOGRIDEXEPath)) return check;
            return false;
        }
        //end of static class
    }
}
