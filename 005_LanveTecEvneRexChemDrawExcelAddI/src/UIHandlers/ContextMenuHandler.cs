/*
 * Adds an add-in submenu to Excel's cell right-click menu and removes it again. Init creates a
 * temporary popup on the "Cell" command bar, fills it with command items and a nested copy
 * submenu, and records both popups by key. Dispose deletes the top popup and releases the recorded
 * COM objects before the base class releases its own items.
 */
using System;
using System.Dynamic;
using System.Resources;
using System.Collections.Generic;
using Excel=Microsoft.Office.Interop.Excel;
using Microsoft.Office.Core;
using LanveTec.EvneRex.ChemDrawExcelAddIn.CommandHandlers;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.UIHandlers
{
	#region ContextMenuHandler
    /// <summary>
    /// Class that encapsulates the context menu UI handling
    /// </summary>
	class ContextMenuHandler : UIHandler
	{
		#region Members
		/// <summary>
		/// This prefix has five characters, the same count that GenericEventHandler strips from a
		/// control's Tag before parsing the rest as a Commands name.
		/// </summary>
		private const string CONTEXTMENUITEM_PREFIX = "CT13_";
		/// <summary>
		/// Holds the popups created here, keyed by fixed names, so Dispose can delete and release
		/// them.
		/// </summary>
		private Dictionary<string, CommandBarControl> _dictPopupItems;
		#endregion

		#region Constructors
		public ContextMenuHandler()
		{
			_dictPopupItems = new Dictionary<string, CommandBarControl>();
		}
		#endregion
		
		#region UIHandler Members
        /// <summary>
        /// Add elements to the context menu
        /// </summary>
        public override bool Init()
		{
			Microsoft.Office.Core.CommandBar cellCommandBar = ClassFactory.ThisApplication.CommandBars["Cell"];
			// Returns false without adding anything when the cell menu is not found.
			if (cellCommandBar == null) return false;
			
			// The final argument adds the popup as temporary.
			CommandBarPopup contextCDPopup = (CommandBarPopup)
				cellCommandBar.Controls.Add(MsoControlType.msoControlPopup, 
				Type.Missing, Type.Missing, Type.Missing, true);

			contextCDPopup.Caption = Resources.CellPopupCaption;
			contextCDPopup.BeginGroup = true;

			AddMenuItem(contextCDPopup.Controls, 
				Commands.AddMolecule, 
				Resources.Cmd_EditMolecule,
				false, false, 
				CONTEXTMENUITEM_PREFIX);

			// Controls are appended in the order added, so the copy submenu appears second in the
			// popup.
			AddCopyPopup(contextCDPopup);

			AddMenuItem(contextCDPopup.Controls, 
				Commands.MoleculeProperties, 
				Resources.Cmd_MoleculeProperties,
				false, false, 
				CONTEXTMENUITEM_PREFIX);

			AddMenuItem(contextCDPopup.Controls, 
				Commands.ShowPicture, 
				Resources.Cmd_ShowPicture,
				false, true, 
				CONTEXTMENUITEM_PREFIX);

			AddMenuItem(contextCDPopup.Controls, 
				Commands.HidePicture, 
				Resources.Cmd_HidePicture,
				false, false, 
				CONTEXTMENUITEM_PREFIX);

			AddMenuItem(contextCDPopup.Controls, 
				Commands.NameToMolecule, 
				Resources.Cmd_NameToMolecule,
				false, true, 
				CONTEXTMENUITEM_PREFIX);

			AddMenuItem(contextCDPopup.Controls, 
				Commands.InChiToMolecule, 
				Resources.Cmd_InChiToMolecule,
				false, false, 
				CONTEXTMENUITEM_PREFIX);

			AddMenuItem(contextCDPopup.Controls, 
				Commands.SMILESToMolecule, 
				Resources.Cmd_SMILESToMolecule,
				false, false, 
				CONTEXTMENUITEM_PREFIX);

			AddMenuItem(contextCDPopup.Controls, 
				Commands.SelectTable, 
				Resources.Cmd_SelectTable,
				false, true, 
				CONTEXTMENUITEM_PREFIX);

			AddMenuItem(contextCDPopup.Controls, 
				Commands.FormatAsFormula,
				Resources.Cmd_FormatAsFormula,
				false, false,
				CONTEXTMENUITEM_PREFIX);

			// Recorded last, so its presence in the dictionary shows that Init finished; Dispose
			// relies on this key.
			_dictPopupItems.Add("ctxevnerex", contextCDPopup);

			return true;
		}

		/// <summary>
		/// Add the copy menu items
		/// </summary>
		/// <param name="popup">Top level item to which the copy menu items are to be attached</param>
		private void AddCopyPopup(CommandBarPopup popup)
		{
			CommandBarPopup copyPopup = 
				(CommandBarPopup)popup.Controls.Add(MsoControlType.msoControlPopup,
				Type.Missing, Type.Missing, Type.Missing, true);

			copyPopup.Caption = Resources.Cmd_PopupCopy;
			copyPopup.BeginGroup = false;

			AddMenuItem(copyPopup.Controls,
				Commands.CopyAsInChi,
				Resources.Cmd_CopyAsInChi,
				false, false,
				CONTEXTMENUITEM_PREFIX);

			AddMenuItem(copyPopup.Controls,
				Commands.CopyAsInChiKey,
				Resources.Cmd_CopyAsInChiKey,
				false, false,
				CONTEXTMENUITEM_PREFIX);

			AddMenuItem(copyPopup.Controls,
				Commands.CopyAsSMILES,
				Resources.Cmd_CopyAsSMILES,
				false, false,
				CONTEXTMENUITEM_PREFIX);

			_dictPopupItems.Add("ctxcopyaspopup", copyPopup);
		}

        /// <summary>
        /// Delete all UI elements and dispose the object
        /// </summary>
        public override void Dispose()
		{
			// The popups are deleted and released only when Init got far enough to record the top
			// popup; base.Dispose runs in every case.
			if (_dictPopupItems.ContainsKey("ctxevnerex"))
			{
				_dictPopupItems["ctxevnerex"].Delete(false);
				ReleaseDictionary(_dictPopupItems);
			}

			base.Dispose();
		}
		#endregion
	}
	#endregion
}
