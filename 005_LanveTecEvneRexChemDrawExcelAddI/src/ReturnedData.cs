using System;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
    /// <summary>
    /// A simple utility class for returning data from a call.
    /// </summary>
    internal class ReturnedData
    {
        /// <summary>
        /// Data and Message are untyped, so callers must cast to the type they expect.
        /// </summary>
        public Object Data { get; set; }
        public Object Message { get; set; }
    }

}
