/*
 * Builds a custom Excel command bar of icon-only buttons for the add-in's commands and removes it
 * on Dispose. Init creates the bar and adds the buttons in display order; a true beginGroup flag
 * starts a new visual group. That gives six groups: new worksheet; table import and export;
 * molecule editing; picture handling; searches; and name, InChI and SMILES conversion. Along the
 * way Init loads four molecule pictures into public properties. Each button is made by the base
 * class's AddMenuItem and then given a tooltip and the icon-only style.
 */
using System;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Core;
using System.Drawing;
using LanveTec.EvneRex.ChemDrawExcelAddIn.CommandHandlers;


namespace LanveTec.EvneRex.ChemDrawExcelAddIn.UIHandlers
{
	class ToolbarHandler : UIHandler
	{
		/// <summary>
		/// Null until Init succeeds; Dispose deletes the bar only when it was created.
		/// </summary>
		private Microsoft.Office.Core.CommandBar _MainCommandBar = null;
        public stdole.IPictureDisp EditPicture { get; set; }
        public stdole.IPictureDisp EditPictureMask { get; set; }
        public stdole.IPictureDisp AddPicture { get; set; }
        public stdole.IPictureDisp AddPictureMask { get; set; }

		/// <summary>
		/// Initialize UIHandler
		/// </summary>
		/// <returns>Whether the initializiation was successful</returns>
		public override bool Init()
		{
			//Add a toolbar
			_MainCommandBar = ClassFactory.ThisApplication.CommandBars.Add(Resources.ToolbarCaption, MsoBarPosition.msoBarTop, Type.Missing, true);
			//the toolbar name is blank or an exception occured
			if (_MainCommandBar == null)
			{
				// Init stops here with no buttons added, and the caller sees the failure through
				// the false result.
				return false;
			}

            AddButton(_MainCommandBar, Commands.NewWorksheet, Resources.Ttp_NewWorksheet, true, false);
			AddButton(_MainCommandBar, Commands.ImportTable, Resources.Ttp_ImportTable, true, true);
			AddButton(_MainCommandBar, Commands.ExportTable, Resources.Ttp_ExportTable, true, false);
            AddButton(_MainCommandBar, Commands.ImportCFList, Resources.Ttp_ImportCFList, true, false);

            // Runs before the molecule group is added, so the four pictures are set by the time
            // those buttons exist.
            CacheAddEditPictures();

            AddButton(_MainCommandBar, Commands.AddMolecule, Resources.Ttp_AddMolecule, true, true);
            AddButton(_MainCommandBar, Commands.LoadMolecule, Resources.Ttp_LoadMolecule, true, false);
            AddButton(_MainCommandBar, Commands.SaveMolecule, Resources.Ttp_SaveMolecule, true, false);
            AddButton(_MainCommandBar, Commands.CutMolecule, Resources.Ttp_CutMolecule, true, false);
            AddButton(_MainCommandBar, Commands.CopyMolecule, Resources.Ttp_CopyMolecule, true, false);
            AddButton(_MainCommandBar, Commands.PasteMolecule, Resources.Ttp_PasteMolecule, true, false);
            AddButton(_MainCommandBar, Commands.NameMolecule, Resources.Ttp_NameMolecule, true, false);
            AddButton(_MainCommandBar, Commands.ShowPicture, Resources.Ttp_ShowPicture, true, true);
            AddButton(_MainCommandBar, Commands.HidePicture, Resources.Ttp_HidePicture, true, false);
            AddButton(_MainCommandBar, Commands.ResizePicture, Resources.Ttp_ResizePicture, true, false);
            AddButton(_MainCommandBar, Commands.ResetPicture, Resources.Ttp_ResetPicture, true, false);
            
            AddButton(_MainCommandBar, Commands.NormalSearch, Resources.Ttp_NormalSearch, true, true);
            AddButton(_MainCommandBar, Commands.SimilaritySearch, Resources.Ttp_SimilaritySearch, true, false);
            AddButton(_MainCommandBar, Commands.RGroupAnalysis, Resources.Ttp_RGroupAnalysis, true, false);

            AddButton(_MainCommandBar, Commands.NameToMolecule, Resources.Ttp_NameToMolecule, true, true);
            AddButton(_MainCommandBar, Commands.InChiToMolecule, Resources.Ttp_InChiToMolecule, true, false);
            AddButton(_MainCommandBar, Commands.SMILESToMolecule, Resources.Ttp_SMILESToMolecule, true, false);



            // The bar is made visible only after all its buttons are in place.
            _MainCommandBar.Visible = true;
            
			return true;
		}

        private void CacheAddEditPictures()
        {
            // Each bitmap is read from resources for the current resource culture and converted to
            // an IPictureDisp. The "_mask" variants are loaded alongside the main images.
            Bitmap picture = (Bitmap)Resources.ResourceManager.GetObject("AddMolecule", Resources.Culture);
            AddPicture = GraphicsConverter.GetIPictureDisp(picture);
            picture = (Bitmap)Resources.ResourceManager.GetObject("AddMolecule_mask", Resources.Culture);
            AddPictureMask = GraphicsConverter.GetIPictureDisp(picture);
            picture = (Bitmap)Resources.ResourceManager.GetObject("EditMolecule", Resources.Culture);
            EditPicture = GraphicsConverter.GetIPictureDisp(picture);
            picture = (Bitmap)Resources.ResourceManager.GetObject("EditMolecule_mask", Resources.Culture);
            EditPictureMask = GraphicsConverter.GetIPictureDisp(picture);
        }


		/// <summary>
		/// Add one button to the commandbar
		/// </summary>
		private void AddButton(CommandBar commandBar, Commands command, string tooltiptext,
			bool showBitmap, bool beginGroup)
		{
			// The cast throws InvalidCastException if AddMenuItem returns a control that is not a
			// button.
			CommandBarButton btn = (CommandBarButton) AddMenuItem(commandBar.Controls, command,
				tooltiptext, showBitmap, beginGroup, "TB13_");
			btn.TooltipText = tooltiptext;//tooltiptext is used in two flaces.
			// Icon-only style shows just the bitmap, so the tooltip is the only text the user
			// sees.
			btn.Style = MsoButtonStyle.msoButtonIcon;
		}


		/// <summary>
		/// Destroy UIHandler
		/// </summary>
		public override void Dispose()
		{
			if (_MainCommandBar != null)
			{
				// The bar is hidden before it is deleted. After the toolbar is gone, the base
				// handler is disposed.
				_MainCommandBar.Visible = false;
				_MainCommandBar.Delete();
			}
			base.Dispose();
		}
	}
}
