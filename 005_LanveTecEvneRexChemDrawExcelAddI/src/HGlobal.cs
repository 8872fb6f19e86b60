using System;
using System.Runtime.InteropServices;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
    /// <summary>
    /// IDisposable class for handling memory allocations.
    /// </summary>
    class HGlobal : IDisposable
    {
        #region Properties

        /// <summary>
        /// The IntPtr memory reference handle.
        /// </summary>
        public IntPtr Handle { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Copies the data from the byte stream into memory.
        /// </summary>
        /// <param name="data">Data to put in memory.</param>
        public HGlobal(byte[] data)
        {
            // The unmanaged block is sized to the data and filled at once. Null data throws before
            // anything is allocated.
            Handle = Marshal.AllocHGlobal(data.Length);
            Marshal.Copy(data, 0, Handle, data.Length);
        }

        #endregion

        #region Destructor

        /// <summary>
        /// The finalizer frees the block when Dispose was never called. Handle must not be used
        /// after either path.
        /// </summary>
        ~HGlobal()
        {
            Dispose(false);
        }

        #endregion

        #region Methods

        private bool disposed = false;
        private void Dispose(bool disposing)
        {
            // The flag keeps a second Dispose from freeing the same block twice.
            if (this.disposed)
                return;

            // Both paths free the same way because only unmanaged memory is held.
            Marshal.FreeHGlobal(Handle);

            this.disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            // The memory is already released, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
