using System;
using System.Resources;
using System.Collections.Generic;
using Excel=Microsoft.Office.Interop.Excel;
using Microsoft.Office.Core;
using LanveTec.EvneRex.ChemDrawExcelAddIn.CommandHandlers;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.UIHandlers
{
	/// <summary>
	/// UI handlers for Ribbons, Popups and ToolBar
	/// </summary>
	partial class UIHandler:IDisposable
	{
		#region Members
		protected Dictionary<Commands, CommandBarControl> _dictItems;
		public Dictionary<Commands, CommandBarControl> Items
		{
			get { return _dictItems; }
		}
		private bool _Disposed;
		#endregion

		#region Constructors
		public UIHandler()
		{
			_dictItems = new Dictionary<Commands, CommandBarControl>();
		}
		#endregion

        #region Public Methods
        /// <summary>
        /// Initialise the UIHanlder
        /// </summary>
        public virtual bool Init()
        {
            // The base adds nothing and reports failure. Overrides return true once their UI is in
            // place.
            return false;
        }
        #endregion

		#region Helper functions
		/// <summary>
		/// The generic event handler to all the UI elements created
		/// </summary>
		protected void GenericEventHandler(Microsoft.Office.Core.CommandBarButton Ctrl, ref bool CancelDefault)
		{
			// The Tag must be a five-character prefix followed by a Commands member name.
			// Substring throws on a Tag shorter than five characters, and Enum.Parse throws on an
			// unknown name.
			ClassFactory.CommandHandler.Execute((Commands)Enum.Parse(typeof(Commands), Ctrl.Tag.Substring(5, Ctrl.Tag.Length - 5)));
		}

        /// <summary>
        /// Sets the picture and the mask of a menu item, toolbar button or keyboard button
        /// </summary>
        /// <param name="button">Button to set the picture</param>
        /// <param name="command">Commamd from the Commands enum</param>
        protected void SetPictureWithMask(CommandBarButton button, Commands command)
        {
            // The image resource is named after the command, and its mask uses the same name with
            // "_mask" appended. A missing resource leaves that part of the button unchanged.
            System.Drawing.Bitmap bmp = (System.Drawing.Bitmap)Resources.ResourceManager.GetObject(command.ToString(), Resources.Culture);

            if (bmp != null)
            {
                button.Picture = GraphicsConverter.GetIPictureDisp(bmp);
            }

            bmp = (System.Drawing.Bitmap)Resources.ResourceManager.GetObject(command.ToString() + "_mask", Resources.Culture);

            if (bmp != null)
            {
                button.Mask = GraphicsConverter.GetIPictureDisp(bmp);
            }
        }

        /// <summary>
        /// FinalReleaseComObject drops every wrapper reference at once, so no other holder may use
        /// these controls afterwards. A value that is not a COM object makes it throw.
        /// </summary>
        protected void ReleaseDictionary(System.Collections.IDictionary dictionary)
        {
            System.Collections.IDictionaryEnumerator iter = dictionary.GetEnumerator();

            while (iter.MoveNext())
            {
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(iter.Value);
            }

            dictionary.Clear();
        }
		#endregion

		#region IDisposable Members
        /// <summary>
        /// Releases all resources 
        /// </summary>
        public virtual void Dispose()
		{
			// Repeated calls do nothing.
			if (!_Disposed)
			{
				ReleaseDictionary(_dictItems);
				GC.SuppressFinalize(this);
                _Disposed = true;
			}
		}
		#endregion
	}
}
