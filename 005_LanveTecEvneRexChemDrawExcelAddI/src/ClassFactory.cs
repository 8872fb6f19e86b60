/*
 * Holds the add-in's shared objects in static properties so any code can reach them. Init builds
 * the UI manager, the command handler, a wrapper around the host Excel window handle and an empty
 * per-workbook map keyed by string, so ThisApplication must be set before Init runs. The server
 * manager, progress form and hidden ChemDraw form are created on first access. Dispose releases
 * the UI manager and whichever of the two forms exist.
 */
using System;
using System.Collections.Generic;
using LanveTec.EvneRex.ChemDrawExcelAddIn.CommandHandlers;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Services;
using Microsoft.Office.Interop.Excel;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
	internal static class ClassFactory
	{
		#region Methods:
		public static void Init()
		{
			try
			{
				UIManager = new UIManager();
				CommandHandler = new CommandHandler();
				// This reads ThisApplication.Hwnd. If ThisApplication is still null it throws, the
				// catch logs the error, and WorkbookData and GDIQuota stay unset.
				Win32hWnd = new HWNDWrapper((int)ThisApplication.Hwnd);
				WorkbookData = new Dictionary<string, WorkbookData>();
				// The quota is 95% of the configured maximum, truncated toward zero. A setting of
				// 10000 gives 9500.
				GDIQuota = (int)(0.95 * ChemDrawExcelAddIn.Properties.Settings.Default.MaxGDIObjects);
			}
			catch (Exception e)
			{
				Logger.WriteLog("ClassFactory::Init", e, System.Diagnostics.EventLogEntryType.Error);
			}
		}
		public static void Dispose()
		{
			UIManager.Dispose();
			if (_hiddenCdaxForm != null)
			{
				_hiddenCdaxForm.Dispose();
			}
			if (_progressForm != null)
			{
				_progressForm.Dispose();
			}
		}
		#endregion

		#region Properties:
		public static Application ThisApplication { get; set; }
		public static UIManager UIManager { get; private set; }
		public static HWNDWrapper Win32hWnd { get; private set; }
		public static CommandHandler CommandHandler {get; private set;}
		public static Dictionary<string, WorkbookData> WorkbookData { get; private set; }
		public static int GDIQuota { get; private set; }

		public static COEAServerManager COEAServerManager
		{
			get
			{
				if (_coeaServerManager == null)
				{
					_coeaServerManager = new COEAServerManager();
				}
				return _coeaServerManager;
			}
		}

		public static bool CombiInstalled
		{
			get;
			set;
		}

		#region Progress Dialog:
		public static frmProgress ProgressForm
		{
			get
			{
				if (_progressForm == null)
					_progressForm = new frmProgress();

				return _progressForm;				
			}
			set
			{
				_progressForm = value;
			}
		}

		public static bool IsProgressFormAvailable
		{
			get
			{
				return (_progressForm != null);
			}
		}
		#endregion //Progress Dialog

		public static LanveTec.EvneRex.Interop.AxChemDrawControl.AxChemDrawCtl ChemDrawControl
		{
			get
			{
				if (_hiddenCdaxForm == null)
				{
					_hiddenCdaxForm = new frmHiddenCDAX();
					// The form is shown once, owned by the Excel window wrapped in Init, so
					// Win32hWnd must already be set. Later calls return the same control.
					_hiddenCdaxForm.Show(Win32hWnd);
					return _hiddenCdaxForm.CDAXControl;
				}
				else
				{
					return _hiddenCdaxForm.CDAXControl;
				}
			}
		}

		#endregion

		#region Fields:
		private static COEAServerManager _coeaServerManager;
		private static frmProgress _progressForm;
		private static frmHiddenCDAX _hiddenCdaxForm;
		#endregion
	}
}
