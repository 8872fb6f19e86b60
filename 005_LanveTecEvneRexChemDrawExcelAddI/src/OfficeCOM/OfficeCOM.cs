using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.OfficeCOM
{
	/// <summary>
	/// COM view of an Office custom task pane; the DispIds must match the Office interface for
	/// late-bound calls to reach the right members.
	/// </summary>
	[ComImport]
        [Guid("000C033B-0000-0000-C000-000000000046")]
        [TypeLibType((short)0x10C0)]
        [DefaultMember("Title")]

        public interface _CustomTaskPane

        {
            [DispId(0)] 
            string Title { [return: MarshalAs(UnmanagedType.BStr)] get; }
            [DispId(1)] 
            object Application { [return: MarshalAs(UnmanagedType.IDispatch)] get; }
            [DispId(2)] 
            object Window { [return: MarshalAs(UnmanagedType.IDispatch)] get; }
            [DispId(3)] 
            bool Visible { get; set; }
            [DispId(4)] 
            object ContentControl { [return: MarshalAs(UnmanagedType.IDispatch)] get; }
            [DispId(5)] 
            int Height { get; set; }
            [DispId(6)] 
            int Width { get; set; }
            [DispId(7)] 
            MsoCTPDockPosition DockPosition { get; set; }
            [DispId(8)] 
            MsoCTPDockPositionRestrict DockPositionRestrict { get; set; }
            [DispId(9)] 
            void Delete();
        }

	//We have to replace the Office's definition with the complete definition below.
	//Otherwise we have error HRESULT E_FAIL has been returned from a call 
	//to a COM component.
	[ComImport]
        [Guid("000C033D-0000-0000-C000-000000000046")]
        [TypeLibType((short)0x10C0)]
        public interface ICTPFactory
        {
            /// <summary>
            /// CTPAxID names the ActiveX control hosted in the pane; the parent window may be
            /// omitted.
            /// </summary>
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.Interface)]
            CustomTaskPane CreateCTP(
                [In, MarshalAs(UnmanagedType.BStr)] 
                string CTPAxID,
                [In, MarshalAs(UnmanagedType.BStr)] 
                string CTPTitle,
                [In, MarshalAs(UnmanagedType.Struct), Optional] 
                object CTPParentWindow);
	}

	//We have to replace the Office's definition with the complete definition below.
	//Otherwise we have error HRESULT E_INVALIDARG has been returned from a call 
	//to a COM component.
	[ComImport]
        [Guid("000C033E-0000-0000-C000-000000000046")]
        [TypeLibType((short)0x10C0)]
        public interface ICustomTaskPaneConsumer
        {
            /// <summary>
            /// Office calls this once to hand over the factory that creates task panes.
            /// </summary>
            [DispId(1)]
            void CTPFactoryAvailable(
                [In, MarshalAs(UnmanagedType.Interface)] 
                ICTPFactory CTPFactoryInst);
        }
        /// <summary>
        /// Values run from 0 in the order shown and must stay in this order to match Office.
        /// </summary>
        public enum MsoCTPDockPosition
        {
            msoCTPDockPositionLeft,
            msoCTPDockPositionTop,
            msoCTPDockPositionRight,
            msoCTPDockPositionBottom,
            msoCTPDockPositionFloating
        }

        /// <summary>
        /// Passed to Office as numbers, so the order of these members must not change.
        /// </summary>
        public enum MsoCTPDockPositionRestrict
        {
            msoCTPDockPositionRestrictNone,
            msoCTPDockPositionRestrictNoChange,
            msoCTPDockPositionRestrictNoHorizontal,
            msoCTPDockPositionRestrictNoVertical
        }
}
