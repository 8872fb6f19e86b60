// STAND-IN for Microsoft Office's shared library "office" (namespace Microsoft.Office.Core), not the
// real assembly: only the types and members the add-in calls, kept under their real names. The
// command bars, controls, task panes, ribbon and COM add-in objects behind them are in
// CommandBars.cs and TaskPanes.cs; the enum values are the real ones.
using System.Collections;
using System.Runtime.InteropServices;
using stdole;

namespace Microsoft.Office.Core
{
	public enum MsoTriState { msoFalse = 0, msoTrue = -1 }
	public enum MsoShapeType { msoPicture = 13 }
	public enum MsoScaleFrom { msoScaleFromTopLeft = 0 }
	public enum MsoControlType { msoControlButton = 1, msoControlPopup = 10 }
	public enum MsoBarPosition { msoBarTop = 1 }
	public enum MsoButtonStyle { msoButtonIcon = 1 }
	public enum MsoCTPDockPosition { msoCTPDockPositionLeft = 0, msoCTPDockPositionRight = 2, msoCTPDockPositionFloating = 4 }

	public interface COMAddIn
	{
		object Object { get; set; }
	}

	public interface CommandBars : IEnumerable
	{
		CommandBar this[object Index] { get; }
		CommandBar Add([Optional] object Name, [Optional] object Position, [Optional] object MenuBar, [Optional] object Temporary);
	}

	public interface CommandBar
	{
		CommandBarControls Controls { get; }
		bool Visible { get; set; }
		void Delete();
		CommandBarControl FindControl([Optional] object Type, [Optional] object Id, [Optional] object Tag, [Optional] object Visible, [Optional] object Recursive);
	}

	public interface CommandBarControls : IEnumerable
	{
		int Count { get; }
		CommandBarControl Add([Optional] object Type, [Optional] object Id, [Optional] object Parameter, [Optional] object Before, [Optional] object Temporary);
	}

	public interface CommandBarControl
	{
		bool BeginGroup { get; set; }
		string Caption { get; set; }
		bool Enabled { get; set; }
		string Tag { get; set; }
		string TooltipText { get; set; }
		bool Visible { get; set; }
		void Delete([Optional] object Temporary);
	}

	public interface CommandBarPopup : CommandBarControl
	{
		CommandBarControls Controls { get; }
	}

	public interface _CommandBarButton : CommandBarControl
	{
		IPictureDisp Mask { get; set; }
		IPictureDisp Picture { get; set; }
		MsoButtonStyle Style { get; set; }
	}

	/// <summary> The handler a button's Click takes (the add-in's UIHandler.GenericEventHandler). </summary>
	public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

	public interface CommandBarButton : _CommandBarButton
	{
		event _CommandBarButtonEvents_ClickEventHandler Click;
	}

	public interface IRibbonControl
	{
		string Id { get; }
	}

	public interface IRibbonUI
	{
		void Invalidate();
	}

	public interface IRibbonExtensibility
	{
		string GetCustomUI(string RibbonID);
	}

	public interface CustomTaskPane
	{
		object ContentControl { get; }
		MsoCTPDockPosition DockPosition { get; set; }
		int Height { get; set; }
		int Width { get; set; }
		bool Visible { get; set; }
		void Delete();
	}

	public interface ICTPFactory
	{
		CustomTaskPane CreateCTP(string CTPAxID, string CTPTitle, [Optional] object CTPParentWindow);
	}

	public interface ICustomTaskPaneConsumer
	{
		void CTPFactoryAvailable(ICTPFactory CTPFactoryInst);
	}
}
