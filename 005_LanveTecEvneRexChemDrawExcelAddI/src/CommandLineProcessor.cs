/*
 * Reads the add-in's options from the process command line, where they follow a /cdxl: switch as a
 * comma-separated list, and applies them in two phases. ProcessCommandLine must run first to fill
 * Options. ProcessPreInitOptions then applies noload, cleanup, log and debug, and reports whether
 * normal start-up should be skipped. ProcessPostInitOptions later applies the sheet-creating
 * options. DoOption removes each handled option from the shared list, so whatever is left at the
 * end is logged as unknown.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using LanveTec.EvneRex.ChemDrawExcelAddIn.CommandHandlers;
using Excel = Microsoft.Office.Interop.Excel;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
    /// <summary>
    /// Utility for processing command line arguments
    /// </summary>
    internal class CommandLineProcessor
    {
        /// <summary>
        /// Returns a pointer to the host process's full command line, which is read below with
        /// PtrToStringAnsi.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern System.IntPtr GetCommandLine();
        /// <summary>
        /// Each option is matched by its member name through ToString() against the lower-cased
        /// options, so renaming a member changes the accepted switch.
        /// </summary>
        private enum OptionList
        {
            noload,
            cleanup,
            cosheet,
            rxnsheet,
            log,
            debug
        }
        /// <summary>
        /// Returns or sets the list of options passed from the command line
        /// </summary>
        private List<string> Options
        {
            get;
            set;
        }

        /// <summary>
        /// Indicates wether early intialization was skipped IF ProcessPreInitOption() processed any option.
        /// </summary>
        private bool InitSkipped
        {
            get;
            set;
        }

        /// <summary>
        /// Process command line arguments and initializes internal data structures,
        /// does not process any option the related data structures might be initialed
        /// </summary>
        public void ProcessCommandLine()
        {
            string processedCommandLine = Marshal.PtrToStringAnsi(GetCommandLine());
            // Only the first match is used, and the lazy group stops at the first whitespace, so
            // the list must not contain spaces. Example: "/CDXL:Log,Debug /x" matches
            // "/CDXL:Log,Debug ". Trim and ToLower are applied, the 6-character prefix is cut, and
            // the split gives ["log","debug"].
            Regex regexOpt = new Regex(@"/cdxl:(.*?)($|\s)", RegexOptions.IgnoreCase);
            Match m = regexOpt.Match(processedCommandLine);
            // With no match Options stays null, and both later phases then do nothing.
            if (m.Success)
            {
                // RemoveEmptyEntries drops blanks from doubled or trailing commas. A repeated
                // option is kept twice, and its second copy is left over after DoOption removes
                // one.
                string[] splitOptions = m.Value.Trim().ToLower().Substring("/cdxl:".Length).Split(new char[] { ','}, System.StringSplitOptions.RemoveEmptyEntries);
                Options = new List<string>(splitOptions);
            }
        }

        /// <summary>
        /// Process options that might change initialization process
        /// </summary>
        public bool ProcessPreInitOptions()
        {
            //  do not process the options if we have none
            if (Options == null)
                return false;

            //  when loading the CDXL addin with no initialization other options
            //  are meaningless, silently ignore
            InitSkipped = Options.Contains(OptionList.noload.ToString())
                || Options.Contains(OptionList.cleanup.ToString());

            // Cleanup runs before log, so its trace messages go to the listeners that existed
            // before log replaces them. Log and debug are applied even when start-up is skipped.
            if (Options.Contains(OptionList.noload.ToString()))
                DoOption(OptionList.noload);
            if (Options.Contains(OptionList.cleanup.ToString()))
                DoOption(OptionList.cleanup);
            if (Options.Contains(OptionList.log.ToString()))
                DoOption(OptionList.log);
            if (Options.Contains(OptionList.debug.ToString()))
                DoOption(OptionList.debug);
            return InitSkipped;
        }

        /// <summary>
        /// Process late initialization options
        /// </summary>
        public void ProcessPostInitOptions()
        {
            //  do not process if we have none or if inittialization is skipped.
            if (Options == null || InitSkipped)
                return;

            // When both are given, cosheet creates its worksheet before rxnsheet runs.
            if (Options.Contains(OptionList.cosheet.ToString()))
                DoOption(OptionList.cosheet);
            if (Options.Contains(OptionList.rxnsheet.ToString()))
                DoOption(OptionList.rxnsheet);

            // DoOption has already removed every handled option, so anything left is unknown.
            // Leftovers ["foo","bar"] are logged as "foo bar ".
            if (Options.Count != 0)
            {   
                string invalidOptions = string.Empty;
                Options.ForEach(item => { invalidOptions += (item + " "); });
                Logger.WriteLog("CommandLineProcessor::ProcessPostInitOptions", Properties.Resources.LogMsg_UnKnownOption + invalidOptions, EventLogEntryType.Information);
            }
        }

        /// <summary>
        /// Execute the requested option
        /// </summary>
        /// <param name="option"></param>
        private void DoOption(OptionList option)
        {
            switch (option)
            {
                case OptionList.cosheet:
                    ClassFactory.CommandHandler.Execute(Commands.NewWorksheet);
                    break;
                case OptionList.rxnsheet:
                    // Without CombiInstalled the option is only logged, but it is still removed
                    // below, so it is not reported as unknown.
                    if (ClassFactory.CombiInstalled)
                        ClassFactory.CommandHandler.Execute(Commands.CombiNewExperiment);
                    else
                        Logger.WriteLog("CommandLineProcessor::DoOption", Properties.Resources.LogMsg_RxnSheetOptionNoCombi, EventLogEntryType.Information);
                    break;
                case OptionList.log:
                    // Clearing first drops every existing listener, including the default one, so
                    // later trace output goes only to the log file.
                    Trace.Listeners.Clear();
                    Trace.Listeners.Add(new CDXLTraceListener());
                    break;
                case OptionList.debug:
                    Globals.CmdLineOptionDebug = true;
                    break;
                case OptionList.noload:
                    Logger.WriteLog("CommandLineProcessor::DoOption", Properties.Resources.LogMsg_NoLoadOption, EventLogEntryType.Information);
                    // Add-ins are looked up by title. Each listed title is uninstalled only if it
                    // is present and currently installed, and a missing title is skipped.
                    Dictionary<string, Excel.AddIn> addins = Globals.GetAddIns<Excel.AddIn>();
                    List <string> addInTitles = new List<string>() { 
                        "ChemDrawExcel 22 Functions", 
                        "ChemDraw for Excel 22"
                    };
                    addInTitles.ForEach(
                        title =>
                        {
                            if (addins.ContainsKey(title) && addins[title].Installed)
                                addins[title].Installed = false;
                        }
                    );
                    break;
                case OptionList.cleanup:
                    DoCleanup();
                    break;
            }
            // Only one copy of the name is removed, and the remainder is what
            // ProcessPostInitOptions reports.
            if (Options.Contains(option.ToString()))
                Options.Remove(option.ToString());

        }

        /// <summary>
        /// Performs addin cleanup tasks
        /// </summary>
        private void DoCleanup()
        {
            System.Diagnostics.Trace.TraceInformation(Properties.Resources.LogMsg_CleanupOptionStart);
            System.Diagnostics.Trace.TraceInformation(Properties.Resources.LogMsg_CleanupOptionDone);
        }

        /// <summary>
        /// Text-file trace listener writing CDXLLog.log in the folder given by
        /// ExcelAddIn.ExecutingAssemblyLocation.
        /// </summary>
        private class CDXLTraceListener : TextWriterTraceListener
        {
            private const string LogFileName = @"CDXLLog.log";
            public CDXLTraceListener()
                : base(System.IO.Path.Combine(ExcelAddIn.ExecutingAssemblyLocation, LogFileName))
            {
                //  Set timestamp option.
                TraceOutputOptions = System.Diagnostics.TraceOptions.DateTime;
            }

            /// <summary>
            /// Only this TraceEvent overload is reformatted, as "Type:time&gt; message". The event
            /// cache holds UTC time, which is converted to local time first.
            /// </summary>
            public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
            {
                WriteLine(string.Format("{0}:{1}> {2}", eventType.ToString(), eventCache.DateTime.ToLocalTime(), message));
            }
        }
    }
}
