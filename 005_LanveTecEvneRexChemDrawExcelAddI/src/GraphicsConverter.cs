using System.Drawing;
using System.Windows.Forms;
using stdole;


namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
    /// <summary>
    /// A utility class for image conversions and COM integration.
    /// </summary>
    internal class GraphicsConverter : AxHost
    {
        /// <summary>
        /// Derives from AxHost to reach its protected static picture conversion, and passes the
        /// given class id to the base.
        /// </summary>
        public GraphicsConverter()
            : base("D3E34B21-9D75-101A-8C3D-00AA001A1652")
        { }

        public static IPictureDisp GetIPictureDisp(Image img)
        {
            return (IPictureDisp)GetIPictureDispFromPicture(img);
        }
    }
}
