using System;
using System.Runtime.InteropServices;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.OfficeCOM
{
	/// <summary>
	/// How the host loaded the add-in.
	/// </summary>
	public enum ext_ConnectMode
	{
		ext_cm_AfterStartup = 0,
		ext_cm_Startup = 1,
		ext_cm_External = 2,
		ext_cm_CommandLine = 3
	}

	/// <summary>
	/// Why the host unloads the add-in.
	/// </summary>
	public enum ext_DisconnectMode
	{
		ext_dm_HostShutdown = 0,
		ext_dm_UserClosed = 1
	}

	/// <summary>
	/// The connection interface an Office host calls on a COM add-in, in the order OnConnection,
	/// OnStartupComplete, OnBeginShutdown, OnDisconnection.
	/// </summary>
	[Guid("B65AD801-ABAF-11D0-BB8B-00A0C90F2744")]
	public interface IDTExtensibility2
	{
		void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom);
		void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom);
		void OnAddInsUpdate(ref Array custom);
		void OnStartupComplete(ref Array custom);
		void OnBeginShutdown(ref Array custom);
	}

	/// <summary>
	/// The task pane ICTPFactory.CreateCTP returns.
	/// </summary>
	public interface CustomTaskPane : _CustomTaskPane
	{
	}
}
