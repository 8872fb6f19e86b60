/*
 * Joins the Windows clipboard viewer chain so that every clipboard change refreshes the add-in's
 * paste buttons for the active sheet. The constructor registers the control's window and keeps the
 * handle that SetClipboardViewer returns as the next viewer in the chain. WndProc handles the two
 * chain messages, passes each one on to that next viewer, and keeps the stored handle current when
 * windows leave the chain. Dispose removes the control from the chain. Exceptions raised while
 * handling messages are logged, not thrown.
 */
using System;
using Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Diagnostics;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Controls
{
    [DefaultEvent("ClipboardChanged")]
    class ClipboardMonitorControl : System.Windows.Forms.Control
    {
        /// <summary>
        /// Sent to each viewer in the chain when the clipboard contents change.
        /// </summary>
        private const int WM_DRAWCLIPBOARD = 0x308;
        /// <summary>
        /// Sent when a window leaves the chain: wParam is the window that is leaving and lParam is
        /// the window after it.
        /// </summary>
        private const int WM_CHANGECBCHAIN = 0x30D;

        [DllImport("User32.dll")]
        protected static extern int SetClipboardViewer(int hWndNewViewer);
        /// <summary>
        /// Next window in the chain; messages must be sent on to it so later viewers are still
        /// notified.
        /// </summary>
        IntPtr nextClipboardViewer;

        public ClipboardMonitorControl()
        {
            this.Visible = false;
            // Reading Handle creates the window so it can be registered; the value returned is the
            // previous head of the chain, which becomes this control's successor.
            nextClipboardViewer = (IntPtr)SetClipboardViewer((int)this.Handle);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Passes the successor along so Windows can link the chain past this window.
                ChangeClipboardChain(this.Handle, nextClipboardViewer);
                base.Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        #region Message Processing
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern bool ChangeClipboardChain(IntPtr hWndRemove, IntPtr hWndNewNext);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            try
            {
                switch (m.Msg)
                {
                    case WM_DRAWCLIPBOARD:
                        OnClipboardChanged();
                        // Sent on so the rest of the chain also sees the change.
                        SendMessage(nextClipboardViewer, m.Msg, m.WParam, m.LParam);
                        break;
                    case WM_CHANGECBCHAIN:
                        // If the window leaving is this control's direct successor, its own
                        // successor takes its place; otherwise the notice travels on down the
                        // chain.
                        if (m.WParam == nextClipboardViewer)
                        {
                            nextClipboardViewer = m.LParam;
                        }
                        else
                        {
                            SendMessage(nextClipboardViewer, m.Msg, m.WParam, m.LParam);
                        }
                        break;
                    default:
                        base.WndProc(ref m);
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("ClipboardMonitorControl::WndProc", ex, EventLogEntryType.Error);
            }
        }

        private void OnClipboardChanged()
        {
            try
            {
                Worksheet ws = ClassFactory.ThisApplication.ActiveSheet as Worksheet;
                // The result of IsCdxlSheet for the active worksheet decides how CheckPasteButtons
                // sets the paste buttons.
                ClassFactory.UIManager.CheckPasteButtons(ws.IsCdxlSheet());
            }
            catch (Exception ex)
            {
                Logger.WriteLog("ClipboardMonitorControl::OnClipboardChanged", ex, EventLogEntryType.Error);
            }
        }
        #endregion
    }
}
