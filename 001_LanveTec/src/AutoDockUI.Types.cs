using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Management;
using System.Web.Script.Serialization;
namespace LanveTec
{
    /// <summary>
    /// These delegates sit at namespace level, so any class in this namespace can use them as event
    /// types.
    /// </summary>
    public delegate string AtomLabelEvent();///<Delegate to return atom label
    public delegate void C3XMLAtomPropertyEvent(int namedGroupID);///<Delegate to show named group details
    public delegate void ReceptorC3XMLEvent();///<Delegate to request the receptor structure
    public delegate bool SelectionBooleanEvent();///<Selection delegate to check if a selection is possible in the structure
    public delegate void SelectionEvent(String strLabel);///<Delegate to notify that the selection may have occured
    public delegate void ShowResultsEvent();///<Delegate to request showing the docking results

    public partial class AutoDockUI:AutoDock
    {
        /// <summary>
        /// All three axes share the same limits, so a grid ranges from 2x2x2 up to 126x126x126
        /// points, which is 2,000,376 points at most.
        /// </summary>
        public const decimal maxNPTSX = 126;///< maximum number of points that grid spacing can be set to for x-axis
        public const decimal maxNPTSY = 126;///< maximum number of points that grid spacing can be set to for y-axis
        public const decimal maxNPTSZ = 126;///< maximum number of points that grid spacing can be set to for z-axis

        public const decimal minNPTSX = 2;///< minimum number of points that grid spacing can be set to for x-axis
        public const decimal minNPTSY = 2;///< minimum number of points that grid spacing can be set to for y-axis
        public const decimal minNPTSZ = 2;///< minimum number of points that grid spacing can be set to for z-axis

        /// <summary>
        /// This struct stores parameters created from defined atom groups which are received from the 
        /// main application
        /// </summary>
        public struct DefinedGroup
        {
            /// <summary>
            /// posinside and posOutside are separate flags, and nothing here keeps them from both
            /// being true or both false.
            /// </summary>
            public string atomName;///< atom name
            public string Groupname;///< name of the group
            public float raduis;///< radius created by the sphere
            public bool posinside;///< boolean showing that point is inside sphere
            public bool posOutside;///< boolean showing that point is outside sphere
        }
        /// <summary>
        /// A method of this shape can be passed to Control.Invoke to set text on the UI thread from
        /// another thread.
        /// </summary>
        delegate void SetTextCallback(string text);///< Delegate for receiving messages and performing tasks
        delegate void ReceiveCallback(System.IO.StreamReader reader, string text);///< Delegate for showing command line messages

    }
}
