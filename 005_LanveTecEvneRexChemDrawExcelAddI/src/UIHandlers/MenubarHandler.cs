/*
 * Builds the add-in's top-level popup menu on Excel's classic worksheet menu bar, and removes it
 * again on disposal. Init looks up the menu bar and inserts a temporary popup. It then fills that
 * popup in a fixed order, with command items from the inherited AddMenuItem and with submenus from
 * the private Add...Popup builders. Each builder appends to the end of its control collection, so
 * the order of the calls is the order on screen. Each builder records its submenu under a fixed
 * key in _dictPopupItems, and Dispose passes that dictionary to ReleaseDictionary before deleting
 * the top popup. Init should run only once per instance, because a second run would add a key that
 * already exists, and Dictionary.Add throws on that.
 */
using System;
using System.Collections.Generic;

using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;

using LanveTec.EvneRex.ChemDrawExcelAddIn.CommandHandlers;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.UIHandlers
{
	/// <summary>
	/// Implements methods to attach the ChemDraw For Excel Add-In menus to the
	/// main menubar of Microsoft Excel.
	/// </summary>
	internal class MenubarHandler : UIHandler
	{
		#region Constants

		/// <summary>
		/// Passed unchanged as the last argument of every AddMenuItem call in this class.
		/// </summary>
		private const string MENUITEM_PREFIX = "MN13_";
		/// <summary>
		/// Name of the CommandBar that holds Excel's classic worksheet menus; Init looks the bar up
		/// by this name.
		/// </summary>
		private const string MAIN_MENU_COMMANDBAR_ID = "Worksheet Menu Bar";

		#endregion Constants

		#region Private Members

		/// <summary>
		/// Top-level popup created by Init. It stays null if Init returned early or was never
		/// called, and Dispose checks that before removing anything.
		/// </summary>
		private Office.CommandBarPopup _mnuEvneRex;
		/// <summary>
		/// Submenus stored under fixed lowercase keys such as "moleculepopup" and "copyaspopup".
		/// The copy submenu nested inside the molecule submenu is stored here too, but the four
		/// inner popups of the combi submenu are not.
		/// </summary>
		private Dictionary<string, Office.CommandBarControl> _dictPopupItems;

		#endregion Private Members

		/// <summary>
		/// Initializes a new instance of the <see cref="MenubarHandler"/> class.
		/// </summary>
		public MenubarHandler() : base()
		{
			// Created in the constructor rather than in Init, so the dictionary already exists
			// when Dispose runs, even if Init never did.
			_dictPopupItems = new Dictionary<string, Office.CommandBarControl>();
		}

		/// <summary>
		/// Add the main menu bar
		/// </summary>
		/// <returns>true if the menu was attached; otherwise false.</returns>
		public override bool Init()
		{
			// Get the main menu bar
			Office.CommandBar oCmdBarMainMenu = ClassFactory.ThisApplication.CommandBars[MAIN_MENU_COMMANDBAR_ID];

			// Without the menu bar nothing is created, _mnuEvneRex stays null, and the caller gets
			// false.
			if (oCmdBarMainMenu == null) {
				return false;
			}

			// Attach the chemdraw menu at the end of the main menu bar
			_mnuEvneRex = (Office.CommandBarPopup)oCmdBarMainMenu.Controls.Add(
									Office.MsoControlType.msoControlPopup
									, System.Type.Missing
									, System.Type.Missing
									, oCmdBarMainMenu.Controls.Count - 1
									, true);

			// The popup above was added with Before set to Count - 1 and Temporary set to true.
			// With 10 existing controls it lands at position 9, ahead of the last two, and Office
			// discards it when Excel closes.
			_mnuEvneRex.Caption = Resources.MenuCaption;

			// Add main menu items from the GroupMenu resource
			AddMenuItem(_mnuEvneRex.Controls, Commands.NewWorksheet, Resources.Cmd_NewWorksheet, true, false, MENUITEM_PREFIX);
			// The leading items are appended in call order, so the order of these lines is the
			// order of the menu.
			AddMenuItem(_mnuEvneRex.Controls, Commands.ConvertWorksheet, Resources.Cmd_ConvertWorksheet, false, false, MENUITEM_PREFIX);
			AddMenuItem(_mnuEvneRex.Controls, Commands.UpgradeWorkbook, Resources.Cmd_UpgradeWorkbook, false, false, MENUITEM_PREFIX);
			AddMenuItem(_mnuEvneRex.Controls, Commands.SyncTable, Resources.Cmd_SyncTable, false, true, MENUITEM_PREFIX);

			// The submenus follow the top-level items. Each builder appends to
			// _mnuEvneRex.Controls, so these calls fix their order on screen.
			AddImportExportPopup(_mnuEvneRex);
			AddMoleculePopup(_mnuEvneRex);
			AddPicturePopup(_mnuEvneRex);
			AddSearchPopup(_mnuEvneRex);
			AddConvertPopup(_mnuEvneRex);

			// The combi submenu, and with it the "combipopup" dictionary entry, exists only when
			// ClassFactory.CombiInstalled is true at the moment Init runs.
			if (ClassFactory.CombiInstalled) { AddCombiPopup(_mnuEvneRex); }

			// These items are appended after the last submenu, so they come after the combi
			// submenu whenever it is present.
			AddMenuItem(_mnuEvneRex.Controls, Commands.Preferences, Resources.Cmd_Preferences, false, true, MENUITEM_PREFIX);
			AddMenuItem(_mnuEvneRex.Controls, Commands.ShowChemDrawFunctions, Resources.Cmd_ShowChemDrawFunctions, false, false, MENUITEM_PREFIX);
			AddMenuItem(_mnuEvneRex.Controls, Commands.Help, Resources.Cmd_Help, false, true, MENUITEM_PREFIX);
			AddMenuItem(_mnuEvneRex.Controls, Commands.ActivateEvneRex, Resources.Cmd_ActivateEvneRex, false, false, MENUITEM_PREFIX);
			AddMenuItem(_mnuEvneRex.Controls, Commands.AboutChemDrawExcel, Resources.Cmd_AboutChemDrawExcel, false, false, MENUITEM_PREFIX);

			// Reached only after every item and submenu has been added; an exception thrown on the
			// way propagates instead of producing false.
			return true;
		}

		/// <summary>
		/// Builds the import/export submenu. Before is Missing, so the submenu is appended to the
		/// end of the given popup's controls.
		/// </summary>
		private void AddImportExportPopup(Office.CommandBarPopup popup)
		{
			Office.CommandBarPopup mnuSub = (Office.CommandBarPopup)
				popup.Controls.Add(Office.MsoControlType.msoControlPopup,
				System.Type.Missing, System.Type.Missing, System.Type.Missing, true);

			mnuSub.Caption = Resources.Cmd_PopupImportExport;
			// BeginGroup set to true makes Office draw a separator above this submenu, setting it
			// apart from the top-level items before it.
			mnuSub.BeginGroup = true;

			// Add popup items from the Popup resource
			AddMenuItem(mnuSub.Controls, Commands.ImportTable, Resources.Cmd_ImportTable, true, false, MENUITEM_PREFIX);
			AddMenuItem(mnuSub.Controls, Commands.ExportTable, Resources.Cmd_ExportTable, true, false, MENUITEM_PREFIX);
			AddMenuItem(mnuSub.Controls, Commands.CopyAsWordTable, Resources.Cmd_CopyAsWordTable, false, false, MENUITEM_PREFIX);
			AddMenuItem(mnuSub.Controls, Commands.ImportCFList, Resources.Cmd_ImportCFList, true, false, MENUITEM_PREFIX);
			AddMenuItem(mnuSub.Controls, Commands.PasteFromCSTable, Resources.Cmd_PasteFromCSTable, false, false, MENUITEM_PREFIX);

			// Add a reference to this special sub-menu in the dictPopupItems for collective operations
			_dictPopupItems.Add("importexportpopup", mnuSub);
		}

		/// <summary>
		/// Builds the molecule submenu, which is the only one that contains a nested submenu of its
		/// own.
		/// </summary>
		private void AddMoleculePopup(Office.CommandBarPopup popup)
		{
			Office.CommandBarPopup mnuSub = (Office.CommandBarPopup)
				popup.Controls.Add(Office.MsoControlType.msoControlPopup,
				System.Type.Missing, System.Type.Missing, System.Type.Missing, true);

			mnuSub.Caption = Resources.Cmd_PopupMolecule;
			mnuSub.BeginGroup = false;

			// Add popup items from the Popup resource
			AddMenuItem(mnuSub.Controls, Commands.AddMolecule, Resources.Cmd_AddMolecule, true, false, MENUITEM_PREFIX);
			AddMenuItem(mnuSub.Controls, Commands.LoadMolecule, Resources.Cmd_LoadMolecule, true, false, MENUITEM_PREFIX);
			AddMenuItem(mnuSub.Controls, Commands.SaveMolecule, Resources.Cmd_SaveMolecule, true, false, MENUITEM_PREFIX);
			AddMenuItem(mnuSub.Controls, Commands.CutMolecule, Resources.Cmd_CutMolecule, true, false, MENUITEM_PREFIX);
			AddMenuItem(mnuSub.Controls, Commands.CopyMolecule, Resources.Cmd_CopyMolecule, true, false, MENUITEM_PREFIX);
			// The copy submenu is built at this point so that it sits between the Copy and Paste
			// items of the molecule submenu.
			AddCopyPopup(mnuSub);
			AddMenuItem(mnuSub.Controls, Commands.PasteMolecule, Resources.Cmd_PasteMolecule, true, false, MENUITEM_PREFIX);
			AddMenuItem(mnuSub.Controls, Commands.NameMolecule, Resources.Cmd_NameMolecule, true, false, MENUITEM_PREFIX);
			AddMenuItem(mnuSub.Controls, Commands.MoleculeStyle, Resources.Cmd_MoleculeStyle, true, false, MENUITEM_PREFIX);
			AddMenuItem(mnuSub.Controls, Commands.MoleculeProperties, Resources.Cmd_MoleculeProperties, false, false, MENUITEM_PREFIX);

			// Add a reference to this special sub-menu in the dictPopupItems for collective operations
			_dictPopupItems.Add("moleculepopup", mnuSub);
		}

		/// <summary>
		/// Builds the copy-as submenu inside whatever popup is passed in. Init reaches it only
		/// through AddMoleculePopup, so it always ends up nested in the molecule submenu.
		/// </summary>
		private void AddCopyPopup(Office.CommandBarPopup popup)
		{
			Office.CommandBarPopup mnuSub = (Office.CommandBarPopup)
				popup.Controls.Add(Office.MsoControlType.msoControlPopup,
				System.Type.Missing, System.Type.Missing, System.Type.Missing, true);

			mnuSub.Caption = Resources.Cmd_PopupCopy;
			mnuSub.BeginGroup = false;

			// Add popup items from the Popup resource
			AddMenuItem(mnuSub.Controls, Commands.CopyAsInChi, Resources.Cmd_CopyAsInChi, false, false, MENUITEM_PREFIX);
			AddMenuItem(mnuSub.Controls, Commands.CopyAsInChiKey, Resources.Cmd_CopyAsInChiKey, false, false, MENUITEM_PREFIX);
			AddMenuItem(mnuSub.Controls, Commands.CopyAsSMILES, Resources.Cmd_CopyAsSMILES, false, false, MENUITEM_PREFIX);

			// Add a reference to this special sub-menu in the dictPopupItems for collective operations
			_dictPopupItems.Add("copyaspopup", mnuSub);
		}

		/// <summary>
		/// Builds the picture submenu; its caption comes from Cmd_PopupStructure.
		/// </summary>
		private void AddPicturePopup(Office.CommandBarPopup popup)
		{
			Office.CommandBarPopup mnuSub = (Office.CommandBarPopup)
				popup.Controls.Add(Office.MsoControlType.msoControlPopup,
				System.Type.Missing, System.Type.Missing, System.Type.Missing, true);

			mnuSub.Caption = Resources.Cmd_PopupStructure;
			mnuSub.BeginGroup = false;

			// Add popup items from the Popup resource
			AddMenuItem(mnuSub.Controls, Commands.ShowPicture, Resources.Cmd_ShowPicture, true, false, MENUITEM_PREFIX);
			AddMenuItem(mnuSub.Controls, Commands.HidePicture, Resources.Cmd_HidePicture, true, false, MENUITEM_PREFIX);
			AddMenuItem(mnuSub.Controls, Commands.ResizePicture, Resources.Cmd_ResizePicture, true, false, MENUITEM_PREFIX);
			AddMenuItem(mnuSub.Controls, Commands.ResetPicture, Resources.Cmd_ResetPicture, true, false, MENUITEM_PREFIX);

			// Add a reference to this special sub-menu in the dictPopupItems for collective operations
			_dictPopupItems.Add("picturepopup", mnuSub);
		}

		/// <summary>
		/// Builds the search submenu. Like the other builders, it registers its popup under a key
		/// of its own, so calling it twice would throw.
		/// </summary>
		private void AddSearchPopup(Office.CommandBarPopup popup)
		{
			Office.CommandBarPopup mnuSub = (Office.CommandBarPopup)
				popup.Controls.Add(Office.MsoControlType.msoControlPopup,
				System.Type.Missing, System.Type.Missing, System.Type.Missing, true);

			mnuSub.Caption = Resources.Cmd_PopupSearch;
			mnuSub.BeginGroup = false;

			// Add popup items from the Popup resource
			AddMenuItem(mnuSub.Controls, Commands.NormalSearch, Resources.Cmd_NormalSearch, true, false, MENUITEM_PREFIX);
			AddMenuItem(mnuSub.Controls, Commands.SimilaritySearch, Resources.Cmd_SimilaritySearch, true, false, MENUITEM_PREFIX);
			AddMenuItem(mnuSub.Controls, Commands.RGroupAnalysis, Resources.Cmd_RGroupAnalysis, true, false, MENUITEM_PREFIX);
			AddMenuItem(mnuSub.Controls, Commands.ClearSearches, Resources.Cmd_ClearSearches, false, true, MENUITEM_PREFIX);

			// Add a reference to this special sub-menu in the dictPopupItems for collective operations
			_dictPopupItems.Add("searchpopup", mnuSub);
		}

		private void AddConvertPopup(Office.CommandBarPopup popup)
		{
			Office.CommandBarPopup mnuSub = (Office.CommandBarPopup)
				popup.Controls.Add(Office.MsoControlType.msoControlPopup,
				System.Type.Missing, System.Type.Missing, System.Type.Missing, true);

			mnuSub.Caption = Resources.Cmd_PopupConvert;
			mnuSub.BeginGroup = false;

			// Add popup items from the Popup resource
			AddMenuItem(mnuSub.Controls, Commands.NameToMolecule, Resources.Cmd_NameToMolecule, true, false, MENUITEM_PREFIX);
			AddMenuItem(mnuSub.Controls, Commands.InChiToMolecule, Resources.Cmd_InChiToMolecule, true, false, MENUITEM_PREFIX);
			AddMenuItem(mnuSub.Controls, Commands.SMILESToMolecule, Resources.Cmd_SMILESToMolecule, true, false, MENUITEM_PREFIX);

			// Add a reference to this special sub-menu in the dictPopupItems for collective operations
			_dictPopupItems.Add("convertpopup", mnuSub);
		}

		/// <summary>
		/// Builds the combi submenu with four nested popups. The variables sub1 to sub4 are local
		/// only, so later code can reach them only through the stored combi popup.
		/// </summary>
		private void AddCombiPopup(Office.CommandBarPopup popup)
		{
			Office.CommandBarPopup mnuSub = (Office.CommandBarPopup)
				popup.Controls.Add(Office.MsoControlType.msoControlPopup,
				System.Type.Missing, System.Type.Missing, System.Type.Missing, true);

			mnuSub.Caption = Resources.Cmd_PopupCombi;
			mnuSub.BeginGroup = true;

			// Add popup items from the Popup resource
			AddMenuItem(mnuSub.Controls, Commands.CombiNewWorkSheet, Resources.Cmd_CombiNewWorkSheet, false, false, MENUITEM_PREFIX);
			AddMenuItem(mnuSub.Controls, Commands.CombiMapReactionAtoms, Resources.Cmd_CombiMapReactionAtoms, false, true, MENUITEM_PREFIX);
			AddMenuItem(mnuSub.Controls, Commands.CombiReactionAtomMap, Resources.Cmd_CombiReactionAtomMap, false, false, MENUITEM_PREFIX);
			AddMenuItem(mnuSub.Controls, Commands.CombiClearReactionMap, Resources.Cmd_CombiClearReactionMap, false, false, MENUITEM_PREFIX);

			// Created after the four reaction-map items, so the nested popups appear below those
			// items.
			Office.CommandBarPopup sub1 = (Office.CommandBarPopup)
				mnuSub.Controls.Add(Office.MsoControlType.msoControlPopup,
				System.Type.Missing, System.Type.Missing, System.Type.Missing, true);

			sub1.Caption = Resources.Cmd_PopupReactants;
			// The separator above the reactants popup sets it apart from the four items added
			// before it.
			sub1.BeginGroup = true;

			AddMenuItem(sub1.Controls, Commands.CombiMakeReactantSheets, Resources.Cmd_CombiMakeReactantSheets, false, false, MENUITEM_PREFIX);
			AddMenuItem(sub1.Controls, Commands.CombiSearchForReactants, Resources.Cmd_CombiSearchForReactants, false, false, MENUITEM_PREFIX);
			AddMenuItem(sub1.Controls, Commands.CombiImportCFHitlist, Resources.Cmd_CombiImportCFHitlist, false, false, MENUITEM_PREFIX);
			AddMenuItem(sub1.Controls, Commands.CombiSelectIDColumn, Resources.Cmd_CombiSelectIDColumn, false, false, MENUITEM_PREFIX);

			Office.CommandBarPopup sub2 = (Office.CommandBarPopup)
				mnuSub.Controls.Add(Office.MsoControlType.msoControlPopup,
				System.Type.Missing, System.Type.Missing, System.Type.Missing, true);

			// Unlike sub1, this popup and the two after it start no new group, so they follow the
			// reactants popup with no separator.
			sub2.Caption = Resources.Cmd_PopupExperiment;
			sub2.BeginGroup = false;

			AddMenuItem(sub2.Controls, Commands.CombiNewExperiment, Resources.Cmd_CombiNewExperiment, false, false, MENUITEM_PREFIX);
			AddMenuItem(sub2.Controls, Commands.CombiExperimentHideCurrent, Resources.Cmd_CombiExperimentHideCurrent, false, false, MENUITEM_PREFIX);
			AddMenuItem(sub2.Controls, Commands.CombiExperimentHideAll, Resources.Cmd_CombiExperimentHideAll, false, false, MENUITEM_PREFIX);
			AddMenuItem(sub2.Controls, Commands.CombiExperimentShowAll, Resources.Cmd_CombiExperimentShowAll, false, false, MENUITEM_PREFIX);

			Office.CommandBarPopup sub3 = (Office.CommandBarPopup)
				mnuSub.Controls.Add(Office.MsoControlType.msoControlPopup,
				System.Type.Missing, System.Type.Missing, System.Type.Missing, true);

			sub3.Caption = Resources.Cmd_PopupPlates;
			sub3.BeginGroup = false;
			
			AddMenuItem(sub3.Controls, Commands.CombiPlatesConfigure, Resources.Cmd_CombiPlatesConfigure, false, false, MENUITEM_PREFIX);
			AddMenuItem(sub3.Controls, Commands.CombiPlatesAssignToWell, Resources.Cmd_CombiPlatesAssignToWell, false, false, MENUITEM_PREFIX);
			AddMenuItem(sub3.Controls, Commands.CombiPlatesRemoveAssignments, Resources.Cmd_CombiPlatesRemoveAssignments, false, false, MENUITEM_PREFIX);
			AddMenuItem(sub3.Controls, Commands.CombiPlatesBrowse, Resources.Cmd_CombiPlatesBrowse, false, true, MENUITEM_PREFIX);
			AddMenuItem(sub3.Controls, Commands.CombiPlatesCreateWorksheets, Resources.Cmd_CombiPlatesCreateWorksheets, false, false, MENUITEM_PREFIX);
			AddMenuItem(sub3.Controls, Commands.CombiPlatesDeleteWorksheets, Resources.Cmd_CombiPlatesDeleteWorksheets, false, false, MENUITEM_PREFIX);
			
			Office.CommandBarPopup sub4 = (Office.CommandBarPopup)
				mnuSub.Controls.Add(Office.MsoControlType.msoControlPopup,
				System.Type.Missing, System.Type.Missing, System.Type.Missing, true);

			sub4.Caption = Resources.Cmd_PopupHighlight;
			sub4.BeginGroup = false;

			AddMenuItem(sub4.Controls, Commands.CombiHighlightRelated, Resources.Cmd_CombiHighlightRelated, false, false, MENUITEM_PREFIX);
			AddMenuItem(sub4.Controls, Commands.CombiUnHighlightAll, Resources.Cmd_CombiUnHighlightAll, false, false, MENUITEM_PREFIX);

			// Added after sub4, so these items come below all four nested popups.
			AddMenuItem(mnuSub.Controls, Commands.CombiPreferences, Resources.Cmd_CombiPreferences, false, true, MENUITEM_PREFIX);
			AddMenuItem(mnuSub.Controls, Commands.ShowExperiments, Resources.Cmd_ShowExperiments, false, false, MENUITEM_PREFIX);
			AddMenuItem(mnuSub.Controls, Commands.CombiSaveColumnHeaders, Resources.Cmd_CombiSaveColumnHeaders, false, false, MENUITEM_PREFIX);
			AddMenuItem(mnuSub.Controls, Commands.CombiHelp, Resources.Cmd_CombiHelp, false, true, MENUITEM_PREFIX);

			// Add a reference to this special sub-menu in the dictPopupItems for collective operations
			_dictPopupItems.Add("combipopup", mnuSub);
		}

		/// <summary>
		/// Removes the menu only if Init created it; base.Dispose runs in every case.
		/// </summary>
		public override void Dispose()
		{
			if (_mnuEvneRex != null) {
				// Hides the popup before the dictionary is released and the control is deleted.
				_mnuEvneRex.Visible = false;
				// The submenus are passed on while the top popup that contains them still exists.
				ReleaseDictionary(_dictPopupItems);
				// Delete(false) removes the popup, together with the submenus under it, for good
				// and not just for the current session.
				_mnuEvneRex.Delete(false);
			}
			
			// Called outside the null check, so the base class cleans up even when no menu was
			// ever attached.
			base.Dispose();
		}
	}
}
