/*
 * Hosts the chemistry-drawing add-in inside Excel as a COM add-in, wiring Excel's connection
 * lifecycle, ribbon callbacks, task pane factory and VBA entry point to shared services reached
 * through ClassFactory and Globals. OnConnection stores the Excel application in ClassFactory,
 * processes command-line options, initializes the factory and UI manager, and sets
 * _onConnectionExecuted only when every step finishes. OnDisconnection uses that flag to decide
 * whether to undo setup. Ribbon callbacks strip the "RB13_" prefix from control ids and use the
 * rest as a Commands name or a resource key. Built-in Excel commands on CDXL sheets are redirected
 * to the VBA callback handler.
 */
namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Diagnostics;
    using System.Resources;
    using System.Windows.Forms;
    using System.Xml.Linq;

    using Microsoft.Office.Core;
    using Microsoft.Office.Interop.Excel;
    using Microsoft.Win32;
    using Extensions = System.Xml.Linq.Extensions;

    using UndoRedoClasses;
    using UIHandlers.TaskPane;
    using CommandHandlers;

    using Office = Microsoft.Office.Core;

    /// <summary>
    /// The Excel Add-In class
    /// </summary>
    [Guid("22E3BB73-6E05-495F-81E2-247E97C6E0DC")]
    [ComVisible(true)]
    [ProgId("ChemDrawExcelAddIn22.ExcelAddIn")]
    public class ExcelAddIn : LanveTec.EvneRex.ChemDrawExcelAddIn.OfficeCOM.IDTExtensibility2, Office.IRibbonExtensibility, ICustomTaskPaneConsumer
    {
        #region members

        /// <summary>
        /// How the add-in was loaded, read from the first custom argument of OnConnection;
        /// numbering starts at 1, so Embedded is 2 and Automation is 3.
        /// </summary>
        internal enum AddInLoadType
        {
            Standalone=1,
            Embedded,
            Automation
        }

        /// <summary>
        /// Static and shared by the whole process; it stays Standalone unless OnConnection receives
        /// a custom array.
        /// </summary>
        internal static AddInLoadType LoadType = AddInLoadType.Standalone;

        /// <summary>
        /// Becomes true only after every step of OnConnection succeeds; OnDisconnection skips all
        /// cleanup while it is false.
        /// </summary>
        private bool _onConnectionExecuted = false;
        /// <summary>
        /// Created in OnConnection after the pre-init options are processed; stays null if
        /// connection stops earlier, which Execute reports as an error string.
        /// </summary>
        private VBACallbackHandler _vbaHandler;
        private CommandLineProcessor _cmdlProcessor;
        private Microsoft.Office.Interop.Excel.Application _applicationObject;
        private Microsoft.Office.Core.COMAddIn _addInInstance;
        private Controls.ClipboardMonitorControl _clipboardMonitor;

        #endregion Members

        #region Constructor

        /// <summary>
        /// Public constructor.
        /// </summary>
        public ExcelAddIn() : base()
        {
            // A failure here is only logged, so the add-in object is still created and later
            // callbacks must cope with partial setup.
            try
            {
                Logger.Init();
                _cmdlProcessor = new CommandLineProcessor();
            }
            catch (Exception ex)
            {
                Logger.WriteLog("ExcelAddIn::ctor", ex, EventLogEntryType.Error);
            }
        }

        #endregion

        #region IDTExtensibility2 Members

        /// <summary>
        /// Raised when an add-in becomes connected to the Microsoft Office application
        /// </summary>
        /// <param name="Application">The object reference to the host Microsoft Office application.</param>
        /// <param name="ConnectMode">Determines the context that Add-In has been loaded in.</param>
        /// <param name="AddInInst">The object reference to COM AddIn instance.</param>
        /// <param name="Custom">This parameter is defined by Microsoft for future extensions.</param>
        public void OnConnection(object application, OfficeCOM.ext_ConnectMode connectMode, object addInInst,
            ref System.Array custom)
        {
            if ((custom != null) && (custom.Length >= 1))
            {
                // Reads the element at index 1 and casts it straight to the enum; for example a
                // value of 2 selects Embedded.
                int loadTypeInt = (int)custom.GetValue(1);
                LoadType = (AddInLoadType)loadTypeInt;

                // An embedded load returns before any state is set, so _onConnectionExecuted stays
                // false and OnDisconnection later does nothing.
                if (loadTypeInt == (int)AddInLoadType.Embedded)
                {
                    return;
                }
            }

            try
            {
                _applicationObject = (Microsoft.Office.Interop.Excel.Application)application;
                // Published before command-line processing so ClassFactory users and
                // OnStartupComplete can reach Excel through ClassFactory.ThisApplication.
                ClassFactory.ThisApplication = _applicationObject;
                _addInInstance = addInInst as Microsoft.Office.Core.COMAddIn;

                // Existing trace listeners are removed before command-line options are processed,
                // so the session header below goes only to listeners present after that
                // processing.
                Trace.Listeners.Clear();
                _cmdlProcessor.ProcessCommandLine();
                // When the pre-init options ask to stop, initialization ends here; the finally
                // block still flushes the trace and resets the culture.
                if (_cmdlProcessor.ProcessPreInitOptions())
                {
                    return;
                }

                Trace.WriteLine(string.Empty);
                Trace.WriteLine(string.Format("{0} {1} {2}", new string('-', 30), Resources.LogMsg_SessionHeader, new string('-', 30)));
                Trace.WriteLine(string.Empty);

                if (_addInInstance != null)
                {
                    // Assigning this object to COMAddIn.Object exposes it to COM callers, which is
                    // how VBA can reach Execute.
                    _addInInstance.Object = this;
                }

                _vbaHandler = new VBACallbackHandler();
                _onConnectionExecuted = false;

                Globals.SetCultureInfo();

                // Compares the first two characters of the version string as a number, so "12.0"
                // gives 12 and continues, while "11.0" gives 11 and stops without further setup.
                if ((_applicationObject.Version.Length <= 1) || Convert.ToInt32(_applicationObject.Version.Substring(0, 2)) < 12)
                {
                    // Unsupported versions: Excel 97, Excel 2000, Excel 2002 and Excel 2003.
                    return;
                }

                AppDomain currentDomain = AppDomain.CurrentDomain;
                // Lets the runtime map requests for this assembly's own full name back to the
                // loaded assembly.
                currentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

                Trace.TraceInformation("Starting addin initialization");

                ClassFactory.Init();

                // Saved so OnDisconnection can restore Excel's comment indicator if the add-in
                // changed it.
                Globals.OriginalDisplayCommentIndicator = ClassFactory.ThisApplication.DisplayCommentIndicator;

                // The Combi feature counts as installed only if the registry value "Installed"
                // parses as true and the configured check assembly can be loaded for reflection; a
                // failed load turns it off again.
                RegistryKey combiCheckKey = Registry.LocalMachine.OpenSubKey(RegistryPath.CombiCheckKey);
                if (combiCheckKey != null)
                {
                    ClassFactory.CombiInstalled = bool.Parse(combiCheckKey.GetValue("Installed", false).ToString());
                    if (ClassFactory.CombiInstalled)
                    {
                        try
                        {
                            Assembly.ReflectionOnlyLoad(Properties.Settings.Default.ChemScriptCheckAssembly);
                        }
                        catch
                        {
                            ClassFactory.CombiInstalled = false;
                        }
                    }
                }
                
                ClassFactory.UIManager.Init();                

                Globals.InitMacros();

                // The cast yields null when the active sheet is not a worksheet, and that null is
                // passed on to UpdateCommandUI.
                Worksheet activeSheet = _applicationObject.ActiveSheet as Worksheet;
                Globals.UpdateCommandUI(activeSheet, null);

                _clipboardMonitor = new Controls.ClipboardMonitorControl();
                System.Windows.Forms.Application.EnableVisualStyles();
                // Set last so that any earlier exception leaves the add-in marked as not
                // connected.
                _onConnectionExecuted = true;
            }
            catch (Exception exc)
            {
                Logger.WriteLog("ExcelAddIn::OnConnection", exc, EventLogEntryType.Error);
            }
            finally
            {
                Trace.Flush();
                // Runs on every exit, including the early returns above, so the culture set for
                // initialization does not leak into Excel.
                Globals.ResetCultureInfo();
            }
        }

        /// <summary>
        /// Raised when an add-in gets disconnected from the Microsoft Office application
        /// </summary>
        /// <param name="RemoveMode">Determines the context that Add-In has been unloaded in.</param>
        /// <param name="Custom">This parameter is defined by Microsoft for future extensions.</param>
        public void OnDisconnection(OfficeCOM.ext_DisconnectMode disconnectMode, ref Array custom)
        {
            try
            {
                if (!_onConnectionExecuted)
                {
                    return;
                }

                Globals.SetCultureInfo();

                // Screen updating is turned off before cleanup so the disposal steps below do not
                // repaint Excel one by one.
                ClassFactory.ThisApplication.ScreenUpdating = false;

                if (Globals.WeChangedCommentIndicator)
                {
                    ClassFactory.ThisApplication.DisplayCommentIndicator = Globals.OriginalDisplayCommentIndicator;
                }

                // Order matters: shared services are disposed first, then the clipboard monitor
                // and task pane, and the Excel COM reference is released last before forcing a
                // collection.
                ClassFactory.Dispose();

                _clipboardMonitor.Dispose();

                ExcelAddIn.TaskPaneController.Dispose();

                Marshal.ReleaseComObject(_applicationObject);

                GC.Collect();
            }
            catch (Exception ex)
            {
                Logger.WriteLog("ExcelAddIn::OnDisconnection", ex, EventLogEntryType.Error);
            }
            finally
            {
                Trace.Flush();
                Globals.ResetCultureInfo();
            }
        }

        /// <summary>
        /// Raised when the collection of loaded add-ins has changed
        /// </summary>
        /// <param name="custom">This parameter is defined by Microsoft for future extensions.</param>
        public void OnAddInsUpdate(ref Array custom)
        {
        }

        /// <summary>
        /// Raised when the host application has completed loading.
        /// </summary>
        /// <param name="custom">This parameter is defined by Microsoft for future extensions.</param>
        public void OnStartupComplete(ref Array custom)
        {
            try
            {
                if (ClassFactory.ThisApplication != null)
                {
                    // Looks up a control on the "Worksheet Menu Bar" command bar and keeps it, or
                    // null when the result is not a CommandBarControl; post-init command-line
                    // options run only when OnConnection has set the application.
                    Globals.NewWorksheetMenuItem = ClassFactory.ThisApplication.CommandBars["Worksheet Menu Bar"].FindControl(1, 18, Type.Missing, Type.Missing, true) as CommandBarControl;
                    _cmdlProcessor.ProcessPostInitOptions();
                }
            }
            catch (Exception ex)
            { 
                Logger.WriteLog("ExcelAddIn::OnStartupComplete", ex, EventLogEntryType.Error);
            }
            finally
            {
                Trace.Flush();
            }
        }

        /// <summary>
        /// Raised when the hosting application is going to be unloaded.
        /// </summary>
        /// <param name="custom">This parameter is defined by Microsoft for future extensions.</param>
        public void OnBeginShutdown(ref Array custom)
        {
        }

        /// <summary>
        /// Resolves only a request whose name equals this assembly's full name; any other name is
        /// traced and null is returned, so the runtime keeps looking and may fail the load.
        /// </summary>
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                if (args.Name.Equals(Assembly.GetExecutingAssembly().FullName))
                {
                    return Assembly.GetExecutingAssembly();
                }
                Trace.WriteLine("ExcelAddIn::CurrentDomain_AssemblyResolve> Could not resolve: " + args.Name);
            }
            catch (Exception ex)
            {
                Logger.WriteLog("ExcelAddIn::CurrentDomain_AssemblyResolve", ex, EventLogEntryType.Error);
            }
            return null;
        }
        #endregion

        #region VBA Callback

        /// <summary>
        /// Directory that contains this add-in's assembly, computed once when the type is first
        /// used.
        /// </summary>
        internal static readonly string ExecutingAssemblyLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        /// <summary>
        /// ExecuteCommand implements the VBA callback procedures  
        /// </summary>
        /// <param name="commandId">The VBA command id</param>
        /// <param name="args">An array of variants</param>
        /// <returns>0 on success, -1 on error and args array on callback commands</returns>
        public object Execute(int commandId, object args)
        {
            try
            {
                if (_vbaHandler != null)
                {
                    // The handler's result is returned as is; the error paths here instead return
                    // a string starting with "ERROR", which callers must tell apart from the
                    // handler's own values.
                    return _vbaHandler.Execute(commandId, args);
                }

                Logger.WriteLog("ExcelAddIn::VBAEventHandler", "VBA Callback Handler is not initialized", EventLogEntryType.Warning);
                return "ERROR: VBAEventHandler not initialized";
            }
            catch (Exception ex)
            {
                Logger.WriteLog("ExcelAddIn::Execute", ex, EventLogEntryType.Error);
                return "ERROR:" + ex.Message;
            }
        }
        #endregion

        #region ICustomTaskPaneConsumer Members

        /// <summary>
        /// Set by Excel through CTPFactoryAvailable and disposed in OnDisconnection; it is static,
        /// so all code in the process shares one controller.
        /// </summary>
        internal static TaskPaneController TaskPaneController;

        /// <summary>
        /// CTPFactoryAvailable
        /// </summary>
        /// <param name="CTPFactoryInst">CTPFactory</param>
        public void CTPFactoryAvailable(Microsoft.Office.Core.ICTPFactory CTPFactoryInst)
        {
            TaskPaneController = new InbuiltTaskPaneController(CTPFactoryInst);
        }

        #endregion

        #region Ribbon

        /// <summary>
        /// Without Combi, the ribbon XML is parsed and every group with id "RB13_Ctl_RibbonCombi"
        /// in the 2006 customui namespace is removed before Excel receives it; a parse failure
        /// yields an empty ribbon string.
        /// </summary>
        string IRibbonExtensibility.GetCustomUI(string RibbonID)
        {
            if (ClassFactory.CombiInstalled)
                return Resources.Ribbon;
            else
            {
                try
                {
                    XDocument doc = XDocument.Parse(Resources.Ribbon);
                    XNamespace ribbonNameSpace = "http://schemas.microsoft.com/office/2006/01/customui";
                    Extensions.Remove(from element in doc.Descendants(ribbonNameSpace + "group")
                                      where (element.Attribute("id") != null) && element.Attribute("id").Value.Equals("RB13_Ctl_RibbonCombi")
                                      select element);

                    return doc.Document.ToString();
                }
                catch (Exception exc)
                {
                    Logger.WriteLog("ExcelAddIn::GetCustomUI", exc, EventLogEntryType.Error);
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Every ribbon control id handled by these callbacks starts with this prefix; it is cut
        /// off to get a command name or resource key, and an id shorter than the prefix makes
        /// Substring throw, which the callbacks catch.
        /// </summary>
        private const string RibbonItemPrefix = "RB13_";
        private Office.IRibbonUI _RibbonUI;

        public void RibbonHandler(Office.IRibbonControl Control)
        {
            try
            {
                // For example "RB13_PreferencesLauncher" becomes "PreferencesLauncher", which is
                // then mapped to Commands.Preferences; a name that is not in Commands makes
                // Enum.Parse throw, and the error is only logged.
                string commandName = Control.Id.Substring(RibbonItemPrefix.Length);

                if (commandName.Equals("PreferencesLauncher"))
                    commandName = Commands.Preferences.ToString();
                else if (commandName.Equals("CombiPreferencesLauncher"))
                    commandName = Commands.CombiPreferences.ToString();

                ClassFactory.CommandHandler.Execute((Commands)Enum.Parse(typeof(Commands), commandName));
            }
            catch (Exception exc)
            {
                Logger.WriteLog("ExcelAddIn::RibbonHandler", exc, EventLogEntryType.Error);
            }
        }

        public stdole.IPictureDisp GetImage(Office.IRibbonControl Control)
        {
            try
            {
                // A resource named after the full control id takes precedence; otherwise
                // "RB13_Foo" falls back to the resource "Foo_r".
                object resourceObj = Resources.ResourceManager.GetObject(Control.Id);
                if (resourceObj == null)
                    resourceObj = Resources.ResourceManager.GetObject(Control.Id.Substring(RibbonItemPrefix.Length) + "_r");

                return GraphicsConverter.GetIPictureDisp((System.Drawing.Image)resourceObj);
            }
            catch (Exception exc)
            {
                Logger.WriteLog("ExcelAddIn::GetImage", exc, EventLogEntryType.Error);
                return null;
            }
        }

        public stdole.IPictureDisp GetAddEditMoleculeImage(Office.IRibbonControl control)
        {
            // The add/edit button shows its edit image or label whenever the UI manager reports
            // that a molecule is being edited.
            if (!ClassFactory.UIManager.IsEditMolecule)
                return GraphicsConverter.GetIPictureDisp(Resources.AddMolecule_r);
            else
                return GraphicsConverter.GetIPictureDisp(Resources.EditMolecule_r);
        }

        public string GetAddEditMoleculeLabel(Office.IRibbonControl control)
        {
            if (!ClassFactory.UIManager.IsEditMolecule)
                return Resources.Cmd_AddMolecule;
            else
                return Resources.Cmd_EditMolecule;
        }

        public string GetNameMoleculeLabel(Office.IRibbonControl control)
        {
            if (!ClassFactory.UIManager.IsNameMoleculeMultiple)
                return Resources.Cmd_NameMolecule;
            else
                return Resources.Cmd_NameAll;
        }

        public bool OnGetStateChange(Office.IRibbonControl control)
        {
            try
            {
                string commandName = control.Id.Substring(RibbonItemPrefix.Length);

                if (commandName.Equals("PreferencesLauncher"))
                    commandName = Commands.Preferences.ToString();
                else if (commandName.Equals("CombiPreferencesLauncher"))
                    commandName = Commands.CombiPreferences.ToString();

                // Ids that do not name a Commands value are treated as plain buttons and report
                // true; any exception while looking up the state reports false.
                if (Enum.IsDefined(typeof(Commands), commandName))
                {
                    Commands cmd = (Commands)Enum.Parse(typeof(Commands), commandName);
                    return ClassFactory.UIManager.RibbonHandler.States[cmd];
                }
                return true;//in case of button types
            }
            catch (Exception Ex)
            {
                Logger.WriteLog("ExcelAddIn::OnGetStateChange", Ex, EventLogEntryType.Error);
                return false;
            }
        }

        public void OnRibbonLoad(Office.IRibbonUI ribbon)
        {
            // The ribbon is handed to the UI manager so it can invalidate controls and make Excel
            // call these getters again.
            _RibbonUI = ribbon;
            ClassFactory.UIManager.RibbonUI = ribbon;
        }
        public string OnGetLabel(Office.IRibbonControl Control)
        {
            try
            {
                // Label resources are keyed "Cmd_" plus the stripped id, while group labels below
                // use the stripped id alone.
                return Resources.ResourceManager.GetString("Cmd_" + Control.Id.Substring(RibbonItemPrefix.Length));
            }
            catch (Exception exc)
            {
                Logger.WriteLog("ExcelAddIn::OnGetLabel", exc, EventLogEntryType.Error);
                return string.Empty;
            }
        }

        public string OnGetGroupLabel(Office.IRibbonControl Control)
        {
            try
            {
                return Resources.ResourceManager.GetString(Control.Id.Substring(RibbonItemPrefix.Length));
            }
            catch (Exception exc)
            {
                Logger.WriteLog("ExcelAddIn::OnGetGroupLabel", exc, EventLogEntryType.Error);
                return string.Empty;
            }
        }

        public void BuiltInCommandHandler(Office.IRibbonControl Control, ref bool cancelDefault)
        {
            UndoRedoState prevState = null;

            try
            {
                Worksheet activeSheet = ClassFactory.ThisApplication.ActiveSheet as Worksheet;
                // On sheets that are not CDXL sheets, Excel's own command always runs unchanged.
                if (activeSheet.IsCdxlSheet() == false)
                {
                    cancelDefault = false;
                    return;
                }

                // Disable default Excel behavior for a subset of commands
                switch (Control.Id)
                {
                    // Cut, Copy, Paste and ClearAll are sent to the VBA handler's internal
                    // commands and Excel's built-in action is cancelled.
                    case "Cut":
                        this._vbaHandler.ProcessInternalCommand(VBACommandId.Cut, null);
                        cancelDefault = true;
                        break;

                    case "Copy":
                        this._vbaHandler.ProcessInternalCommand(VBACommandId.Copy, null);
                        cancelDefault = true;
                        break;

                    case "Paste":
                        this._vbaHandler.ProcessInternalCommand(VBACommandId.Paste, null);
                        cancelDefault = true;
                        break;

                    case "ClearAll":
                        this._vbaHandler.ProcessInternalCommand(VBACommandId.DeleteFormulas, null);
                        cancelDefault = true;
                        break;

                    case "SortDialog":
                        // The cancel flag is set before DoSort, so Excel's sort stays cancelled
                        // even if DoSort throws.
                        cancelDefault = true;
                        this._vbaHandler.DoSort("Sort", "Sort", ref prevState, VBACommandId.Sort);
                        break;

                    case "SortAscendingExcel":
                        cancelDefault = true;
                        this._vbaHandler.DoSort("SortAscending", "Sort Ascending", ref prevState, VBACommandId.SortAscending);
                        break;

                    case "SortDescendingExcel":
                        cancelDefault = true;
                        this._vbaHandler.DoSort("SortDescending", "Sort Descending", ref prevState, VBACommandId.SortDescending);
                        break;

                    case "PasteSpecialDialog":
                        // Paste Special only raises a flag for the VBA handler and lets Excel show
                        // its own dialog.
                        this._vbaHandler.IsPasteSpecialExecuted = true;
                        cancelDefault = false;
                        break;

                    default:
                        break;
                }
            }
            catch (Exception exc)
            {
                Logger.WriteLog("ExcelAddIn::BuiltInCommandHandler", exc, EventLogEntryType.Error);
            }
            finally
            {
                // DoSort fills prevState through its ref parameter; when it does, that state is
                // made current, saved, and the last redo cleared, even if the sort threw an
                // exception.
                if (prevState != null)
                {
                    ClassFactory.CommandHandler.UndoRedoManager.CurrentState = prevState;
                    ClassFactory.CommandHandler.UndoRedoManager.SaveState();
                    ClassFactory.CommandHandler.UndoRedoManager.ResetLastRedo();
                }
            }
        }
        #endregion
    }
}
