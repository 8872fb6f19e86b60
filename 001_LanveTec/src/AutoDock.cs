/*
 * A Windows Forms base form that adds an "Always on Top" toggle to its system menu and gives
 * subclasses helpers for AutoDock work. The constructor fixes two paths that the other members
 * read: a work folder under the user's Personal folder and a lock file in the temp folder. The
 * lock file holds tab-separated key/value lines. parseLockFile reads them, and killAutodock uses
 * the "Autodock-PID" entry to end that process tree through WMI and then delete the file. Other
 * helpers run scripts, test folders for write access, read and write per-user registry values, and
 * load JSON into typed objects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using System.Web.Script.Serialization;
using System.Data;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Management;


namespace LanveTec
{
    public class AutoDock : Form
    {

        /// <summary>
        /// Command ID of the added menu item; WndProc matches it against the wParam of
        /// WM_SYSCOMMAND to recognise clicks on it.
        /// </summary>
        private int SYSMENU_TOP_ID = 1;
        private const int WM_SYSCOMMAND = 0x112;
        private const int MF_STRING = 0x0;
        private const int MF_SEPARATOR = 0x800;

        /// <summary>
        /// Used with CheckMenuItem; since MF_BYCOMMAND is zero, the item is found by its command ID
        /// rather than its position.
        /// </summary>
        private const int MF_UNCHECKED = 0;
        private const int MF_CHECKED = 0x8;

        
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool AppendMenu(IntPtr hMenu, int uFlags, int uIDNewItem, string lpNewItem);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool InsertMenu(IntPtr hMenu, int uPosition, int uFlags, int uIDNewItem, string lpNewItem);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int CheckMenuItem(IntPtr hmenu, int uIDCheckItem, int uCheck);
        protected String autodockWorkFolder;
        protected String lockFilePath;
        protected Boolean noPython;


        public AutoDock()
            : base()
        {
            autodockWorkFolder = System.Environment.GetFolderPath
                                            (System.Environment.SpecialFolder.Personal);

            // The trailing separator lets callers append file names directly. The system's own
            // separator keeps the path usable where a backslash is not one (the folder watcher).
            autodockWorkFolder += Path.DirectorySeparatorChar + "AutoDock" + Path.DirectorySeparatorChar;

            // Lock file path is built from the temp folder, so every instance resolves the same
            // file.
            String tempFolder = System.IO.Path.GetTempPath();
            String lFile = "autodock.lock";
            lockFilePath = Path.Combine(tempFolder, lFile);

        }

        /// <summary>
        /// Kept after the handle is created so WndProc can later change the check mark on the same
        /// menu.
        /// </summary>
        private IntPtr hSysMenu = new IntPtr();

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);


            // Passing false returns the window's own copy of the system menu, which can be
            // modified.
            hSysMenu = GetSystemMenu(this.Handle, false);

            // A separator goes in first so the new item sits apart from the standard commands.
            AppendMenu(hSysMenu, MF_SEPARATOR, 0, string.Empty);

            AppendMenu(hSysMenu, MF_STRING, SYSMENU_TOP_ID, "&Always on Top");
        }

        protected override void WndProc(ref Message m)
        {
            // The base handler runs first, so normal system commands keep working; the toggle only
            // reacts to its own ID.
            base.WndProc(ref m);

            if ((m.Msg == WM_SYSCOMMAND) && ((int)m.WParam == SYSMENU_TOP_ID))
            {

                // TopMost and the check mark are flipped together, so the tick always matches the
                // window state.
                if (this.TopMost == false)
                {
                    this.TopMost = true;
                    CheckMenuItem(hSysMenu, SYSMENU_TOP_ID, MF_CHECKED);
                }
                else
                {
                    this.TopMost = false;
                    CheckMenuItem(hSysMenu, SYSMENU_TOP_ID, MF_UNCHECKED);
                }
            }
        }

        /// <summary>
        /// Returns true only if the folder exists or can be created, and a GUID-named .tmp file can
        /// be written there and deleted again. Any exception along the way yields false.
        /// </summary>
        public static bool IsDirectoryWritable(string dirName)
        {



            if (!Directory.Exists(dirName))
            {
                try
                {
                    Directory.CreateDirectory(dirName);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            try
            {
                string testfile = Path.Combine(dirName, Guid.NewGuid().ToString() + ".tmp");
                StreamWriter sw = new StreamWriter(testfile);
                sw.Close();
                File.Delete(testfile);
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Redirecting output requires UseShellExecute to be false, so that is set only when
        /// showruntimemsg asks for output. If Start throws, the error is swallowed and the
        /// unstarted Process is still returned.
        /// </summary>
        protected Process RunScript(String batFile, Boolean showruntimemsg, String wDir)
        {
            Process p = new Process();
            p.StartInfo.FileName = batFile;
            p.StartInfo.WorkingDirectory = wDir;
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            if (showruntimemsg)
            {
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.RedirectStandardOutput = true;
            }

            try
            {
                p.Start();
            }
            catch (Exception ex) { String msg = ex.Message; }

            

            // Without redirection the call blocks until the script exits. With redirection the
            // caller drains the streams, so waiting here could stall on a full pipe.
            if (!showruntimemsg)
                p.WaitForExit();
            return p;
        }

        /// <summary>
        /// Returns the default value of the InstallPath key, or null. It is null when the
        /// PythonCore key is absent (the resulting exception is caught), when it has no subkeys, or
        /// when the InstallPath key cannot be opened.
        /// </summary>
        protected String setPythonPath()
        {
            String pfilepath = null;
            try
            {
                RegistryKey pk = Registry.LocalMachine.OpenSubKey
                                        ("SOFTWARE\\Python\\PythonCore");
                String[] vals = pk.GetSubKeyNames();


                if (vals.Length > 0)
                {
                    RegistryKey pkey = Registry.LocalMachine.OpenSubKey(
                                                "SOFTWARE\\Python\\PythonCore\\\\2.5\\\\InstallPath");
                    if (pkey != null)
                    {
                        // GetValue(null) reads the key's default (unnamed) value.
                        pfilepath = (String)pkey.GetValue(null);
                        return pfilepath;
                    }
                }
            }
            catch { }
            return pfilepath;
        }



        /// <summary>
        /// Reads a value under HKEY_CURRENT_USER, read-only. It returns an empty string when the
        /// key is missing, or when the value is missing, because ToString on null throws and the
        /// catch keeps the initial "".
        /// </summary>
        protected String checkRegistry(String key, String subKey)
        {
            String value = "";
            try
            {
                RegistryKey rkey = Registry.CurrentUser.OpenSubKey(key);
                if (rkey != null)
                {
                    value = rkey.GetValue(subKey).ToString();
                    rkey.Close();
                }

            }
            catch { }
            return value;
        }

        /// <summary>
        /// Opens the key for writing, or creates it when absent, then stores the value. Failures
        /// are shown in a message box and give false.
        /// </summary>
        protected Boolean writeToRegistry(String key, String subkey, String value)
        {

            try
            {

                RegistryKey rkey = Registry.CurrentUser.OpenSubKey(key, true);
                if (rkey != null)
                {
                    rkey.SetValue(subkey, value);
                    rkey.Close();

                }
                else
                {
                    RegistryKey nkey = Registry.CurrentUser.CreateSubKey(key);
                    if (nkey != null)
                    {
                        nkey.SetValue(subkey, value);
                        nkey.Close();
                    }
                }

                // Set only after a write succeeded, so readers of AutoDockPaths know
                // registry-based paths may have changed.
                AutoDockPaths.PATHREFRESH = true;

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);

                return false;
            }


        }
        #region PlayWithFile
        /// <summary>
        /// Lazy: the file is opened on the first MoveNext and closed when enumeration ends or the
        /// enumerator is disposed. Each new enumeration opens the file again.
        /// </summary>
        public static IEnumerable<string> ReadLinesEnumerable(string path)
        {
            using (var reader = new StreamReader(path))
            {
                string line = reader.ReadLine();
                while (line != null)
                {
                    yield return line;
                    line = reader.ReadLine();
                }
            }
        }
        #endregion
        #region >>>  JSON
        /// <summary>
        /// Reads the whole file and deserializes it as T, returning it boxed so the caller must
        /// cast. Returns null on any failure, such as a missing file or malformed JSON.
        /// </summary>
        public Object createJSONObjectBy<T>(String filePath)
        {
            try
            {
                StreamReader reader = new StreamReader(filePath);
                String contents = reader.ReadToEnd();
                reader.Close();
                T obj;
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                obj = serializer.Deserialize<T>(contents);
                return obj;
            }
            catch
            {
                return null;
            }
        }
        #endregion
        #region >>>  LockFile
        /// <summary>
        /// Returns the text after the first tab on the first line containing key. For example,
        /// "Autodock-PID\t4242" gives "4242". It returns null when the file is absent, no line
        /// matches, or the matching line has no tab (values[1] throws and is caught).
        /// </summary>
        protected String parseLockFile(String key)
        {

            if (File.Exists(lockFilePath))
            {
                try
                {
                    StreamReader reader = new StreamReader(lockFilePath);

                    String text = null;
                    do
                    {
                        text = reader.ReadLine();
                        try
                        {
                            // At end of file ReadLine gives null, so Contains throws. The catch
                            // sets text to null, which ends the loop and means "not found".
                            if (text.Contains(key))
                                break;
                        }
                        catch
                        {
                            text = null;
                        }
                    }
                    while (text != null);

                    reader.Close();
                    if (text != null)
                    {
                        String[] values = text.Split('\t');
                        return values[1];
                    }
                }
                catch
                {
                    return null;

                }
            }

            return null;


        }

        protected void deleteFile(String fileName)
        {

            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch { }
            }
        }

        /// <summary>
        /// Caption match is by substring, and only the first matching form is closed.
        /// </summary>
        protected void closeForm(String formCaption)
        {
            FormCollection fc = Application.OpenForms;

            foreach (Form frm in fc)
            {
                if (frm.Text.Contains(formCaption))
                {
                    frm.Close();
                    break;
                }
            }

        }



        /// <summary>
        /// Asks WMI for processes whose parent is pid, and returns true when at least one exists. A
        /// pid of zero or less gives false without querying.
        /// </summary>
        protected bool processRunning(int pid)
        {
            Boolean isRunning = false;

            if (pid > 0)
            {
                string procQuery = "Select * From Win32_Process Where ParentProcessID=" + pid;
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(procQuery);
                ManagementObjectCollection processList = searcher.Get();

                if (processList.Count > 0)
                {
                    isRunning = true;
                }


            }
            return isRunning;
        }

        /// <summary>
        /// A missing or unparsable PID parses to 0, which skips the kill. The result is true only
        /// when a positive PID was killed and the lock file was then deleted. A missing lock file
        /// or a failed delete gives false.
        /// </summary>
        protected Boolean killAutodock()
        {
            Boolean exited = false;
            int pid;
            int.TryParse(parseLockFile("Autodock-PID"), out pid);

            if (pid > 0)
            {
                KillProcessAndChildren(pid);
                MessageBox.Show("Autodock exited Successfully.", "Autodock");
                exited = true;

            }
            if (File.Exists(lockFilePath))
            {
                try
                {
                    File.Delete(lockFilePath);
                }
                catch { exited = false; }
            } 
            else
            {
                exited = false; 
            }
            return (exited);
            
        }

        /// <summary>
        /// Depth-first: each child found through WMI is killed, with its own descendants, before
        /// the process itself. This way no child is left behind once its parent is gone.
        /// </summary>
        protected void KillProcessAndChildren(int pid)
        {
            if (pid > 0)
            {
                String procQuery = "Select * From Win32_Process Where ParentProcessID=" + pid;
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(procQuery);
                ManagementObjectCollection processList = searcher.Get();

                foreach (ManagementObject mo in processList)
                {
                    KillProcessAndChildren(Convert.ToInt32(mo["ProcessID"]));
                    
                }
                
                {
                    try
                    {
                        Process proc = System.Diagnostics.Process.GetProcessById(pid);
                        proc.Kill();
                    }
                    catch (ArgumentException)
                    { 
                        // Process already exited.
                    }
                }
            }
        }
        #endregion
    }
}
