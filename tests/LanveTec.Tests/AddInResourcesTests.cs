using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using LanveTec.EvneRex.ChemDrawExcelAddIn;
using LanveTec.EvneRex.ChemDrawExcelAddIn.CommandHandlers;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Controls;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs;
using Microsoft.Office.Core;
using Xunit;
using Resources = LanveTec.EvneRex.ChemDrawExcelAddIn.Resources;

namespace LanveTec.Tests
{
	/// <summary>
	/// The add-in looks up most strings and images by names it builds at run time ("Cmd_" + id,
	/// id + "_r", command + "_mask", "Ctl_" + control name): each must be in its resources.
	/// </summary>
	public class AddInResourcesTests
	{
		[Fact]
		public void RibbonControlsReachTheirCallbacksCommandsLabelsAndImages()
		{
			ExcelAddIn addIn = new ExcelAddIn();
			// Without the combinatorial tools the host gets the ribbon less its combi group.
			ClassFactory.CombiInstalled = false;
			XDocument shown = XDocument.Parse(((IRibbonExtensibility)addIn).GetCustomUI("Microsoft.Excel.Workbook"));
			Assert.DoesNotContain(shown.Descendants(), e => (string)e.Attribute("id") == "RB13_Ctl_RibbonCombi");
			Assert.Contains(shown.Descendants(), e => (string)e.Attribute("id") == "RB13_NewWorksheet");

			XDocument ribbon = XDocument.Parse(Resources.Ribbon);
			Assert.Contains(ribbon.Descendants(), e => (string)e.Attribute("id") == "RB13_Ctl_RibbonCombi");
			string[] callbacks = { "onLoad", "onAction", "getLabel", "getImage", "getEnabled" };
			foreach (XElement e in ribbon.Descendants())
			{
				foreach (XAttribute a in e.Attributes().Where(a => callbacks.Contains(a.Name.LocalName)))
					Assert.True(typeof(ExcelAddIn).GetMethod(a.Value) != null, a.Value);
				string id = (string)e.Attribute("id");
				if (id == null || !id.StartsWith("RB13_"))
					continue;
				string name = id.Substring(5);
				RibbonControlClass control = new RibbonControlClass(id);
				if ((string)e.Attribute("onAction") == "RibbonHandler")
					Assert.True(Enum.IsDefined(typeof(Commands), name.Replace("Launcher", "")), id);
				if ((string)e.Attribute("getLabel") == "OnGetLabel")
					Assert.False(string.IsNullOrEmpty(addIn.OnGetLabel(control)), id);
				if ((string)e.Attribute("getLabel") == "OnGetGroupLabel")
					Assert.False(string.IsNullOrEmpty(addIn.OnGetGroupLabel(control)), id);
				if ((string)e.Attribute("getImage") == "GetImage")
					Assert.True((Resources.ResourceManager.GetObject(id) ?? Resources.ResourceManager.GetObject(name + "_r")) is Image, id);
			}
		}

		[Fact]
		public void CommandImagesComeWithTheirMasks()
		{
			// Menu items and toolbar buttons take the command's image and its "_mask" image.
			foreach (string command in Enum.GetNames(typeof(Commands)))
				if (Resources.ResourceManager.GetObject(command) is Bitmap)
					Assert.True(Resources.ResourceManager.GetObject(command + "_mask") is Bitmap, command + "_mask");
		}

		[Fact]
		public void EachControlStringNamesAControlOfTheFormsAndPanes()
		{
			Control[] forms =
			{
				new frmChoosePrimaryKeys(), new frmChooseUpdateFields(), new frmCombiOptions(new AddInOption()), new frmCombiSearch(),
				new frmConvert(true), new frmFloating(), new frmInvalidActivation(), new frmMoleculeProperties(), new frmOptions(new AddInOption()),
				new frmPlates(), new frmProgress(), new frmRename(), new frmResize(), new frmSelectIDHeader(),
				new FunctionControl(), new CombiChemControl(), new SearchControl(),
			};
			HashSet<string> names = new HashSet<string>();
			foreach (Control form in forms)
			{
				CollectNames(form, names);
				form.Dispose();
			}

			// The floating window's tab texts are read by property, the ribbon group labels by group id;
			// the last three name no control of the add-in's forms.
			string[] byProperty = { "Ctl_tpFunctions", "Ctl_tpSearch", "Ctl_tpReaction", "Ctl_RibbonGeneral", "Ctl_RibbonCombi",
				"Ctl_btnDone", "Ctl_grpFormula", "Ctl_grpCombi" };
			foreach (DictionaryEntry entry in Resources.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true))
			{
				string key = (string)entry.Key;
				if (key.StartsWith("Ctl_") && !byProperty.Contains(key))
					Assert.True(names.Contains(key.Substring(4)), key);
			}
		}

		static void CollectNames(Control control, HashSet<string> names)
		{
			names.Add(control.Name);
			if (control is ListView)
				foreach (ColumnHeader column in ((ListView)control).Columns)
					names.Add(column.Name);
			if (control is ToolStrip)
				CollectItems(((ToolStrip)control).Items, names);
			if (control.ContextMenuStrip != null)
				CollectItems(control.ContextMenuStrip.Items, names);
			foreach (Control child in control.Controls)
				CollectNames(child, names);
		}

		static void CollectItems(ToolStripItemCollection items, HashSet<string> names)
		{
			foreach (ToolStripItem item in items)
			{
				names.Add(item.Name);
				if (item is ToolStripDropDownItem)
					CollectItems(((ToolStripDropDownItem)item).DropDownItems, names);
			}
		}

		[Fact]
		public void StringsCarryTheSeparatorsAndPlaceholdersTheirCallersUse()
		{
			// SaveMolecule writes V3000 for filter indexes 6 and 9 (1-based): a .mol and a .rxn entry.
			string[] filter = Resources.MoleculeSaveFilter.Split('|');
			Assert.Equal(0, filter.Length % 2);
			for (int i = 1; i <= filter.Length / 2; i++)
				Assert.Equal(i == 6 || i == 9, filter[2 * i - 2].Contains("V3000"));
			Assert.Equal("*.mol", filter[11]);
			Assert.Equal("*.rxn", filter[17]);

			// GetTable knows a table by its first header, the one the import writes.
			Assert.Equal(Resources.StructurePrefix, Resources.TableHeaderText.Split(',')[0]);

			// Sheet instructions: title, description and instructions, each ended by '|'.
			foreach (string text in new[] { Resources.CombiReactionSheetText, Resources.CombiReactantSheetText, Resources.CombiExperimentReactantText, Resources.CombiExperimentProductText })
				Assert.True(text.Count(c => c == '|') >= 3, text);

			foreach (string format in new[] { Resources.Msg_Importing, Resources.Msg_Processing })
			{
				string text = string.Format(format, "#1#", "#2#");
				Assert.True(text.Contains("#1#") && text.Contains("#2#"), format);
			}
			foreach (string format in new[] { Resources.Msg_ConfirmImport, Resources.Msg_ConfirmImportCFList, Resources.Msg_MethodNotSpecified,
				Resources.Msg_ReadingMolecule, Resources.Msg_ApplyingStyle, Resources.Msg_ExtentionNotSupported, Resources.Msg_ImportHasEmptyMolecules, Resources.Ctl_frmPlates })
				Assert.Contains("#1#", string.Format(format, "#1#"));
		}
	}
}
