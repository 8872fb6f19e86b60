using System;
using System.Windows.Forms;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
     /// <summary>
    /// Used for setting the owner of the hitlist dialog form.
    /// </summary>
     internal class HWNDWrapper : IWin32Window
    {
        public IntPtr Handle
        {
            get;
            set;
        }

        /// <summary>
        /// The int handle is widened to IntPtr so it can act as a dialog owner.
        /// </summary>
        public HWNDWrapper(int hWnd)
        {
            Handle = new IntPtr(hWnd);
        }
    }
}
