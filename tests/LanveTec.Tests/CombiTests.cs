/*
 * Tests of the add-in's combinatorial experiments. Each test starts from Prepare, which opens
 * Excel with the add-in, lays out the amide reaction and fills the master reactant sheets. The
 * test then runs ribbon or handler commands and reads the resulting sheets back as text rows
 * through Table. Run answers No to every question, so no library is made. Settings.Default is
 * shared, so any test that changes it puts the old value back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using LanveTec.EvneRex.ChemDrawExcelAddIn;
using LanveTec.EvneRex.ChemDrawExcelAddIn.CommandHandlers;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Stubs.Chemistry;
using Xunit;
using static LanveTec.Tests.ReactionMapTests;
using Resources = LanveTec.EvneRex.ChemDrawExcelAddIn.Resources;
using Settings = LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Settings;

namespace LanveTec.Tests
{
	/// <summary>
	/// The combinatorial experiments of the add-in: an amide formation R1-C(=O)OH + R2-NH2 -> R1-C(=O)NH-R2
	/// on its reaction sheet, acids on the first master reactant sheet and amines on the second.
	/// </summary>
	public class CombiTests
	{
		/// <summary>
		/// Acetic and Formic go on the first reactant sheet and the amines on the second; their
		/// formulas, such as C2H4O2 and CH2O2, become the reactant rows' names and cell values.
		/// </summary>
		internal static readonly Molecule Acetic = Mol("CCOO", 1, 2, 1, 2, 3, 2, 2, 4, 1), Formic = Mol("COO", 1, 2, 2, 1, 3, 1);
		internal static readonly Molecule Methylamine = Mol("CN", 1, 2, 1), Ammonia = Mol("N");

		/// <summary>
		/// Sets the R-group number on the molecule's first atom and returns the same instance, so
		/// it must only be given fresh molecules from Mol, never one of the shared statics.
		/// </summary>
		static Molecule Generic(Molecule m, int rNumber)
		{
			m.Atoms[0].RGroup = rNumber;
			return m;
		}

		/// <summary>
		/// A new Excel with the add-in and the combinatorial tools, a reaction sheet and its master reactant sheets
		/// holding the reactants given (marked Use when use says so); the library is not made.
		/// </summary>
		internal static Workbook Prepare(out ExcelAddIn addIn, bool use, params Molecule[][] reactants)
		{
			ApplicationClass app = AddInTests.Connect(out addIn);
			// Set before any Combi command runs, since every command below goes through the same
			// static ClassFactory.
			ClassFactory.CombiInstalled = true;
			ClassFactory.CommandHandler.Execute(Commands.CombiNewWorkSheet);
			// Both reactants and the product carry R-group labels, which tie each reactant sheet's
			// structures to the product's matching position.
			Structure reaction = new Structure
			{
				IsReaction = true,
				Reactants = { Generic(Mol("RCOO", 1, 2, 1, 2, 3, 2, 2, 4, 1), 1), Generic(Mol("RN", 1, 2, 1), 2) },
				Products = { Generic(Mol("RCONR", 1, 2, 1, 2, 3, 2, 2, 4, 1, 4, 5, 1), 1) },
			};
			// The product's fifth atom takes R2, so the product holds R1 from the acid and R2 from
			// the amine.
			reaction.Products[0].Atoms[4].RGroup = 2;
			Worksheet sheet = (Worksheet)app.ActiveSheet;
			ClassFactory.CommandHandler.AddPicture(sheet, Encoding.ASCII.GetBytes(MolText.Write(reaction, false)), sheet.get_Range("A2"), "reaction");
			// Runs after the reaction picture is on the sheet; the loop below then finds its
			// sheets by name with a 1-based suffix, Reactants1 and Reactants2.
			ClassFactory.CommandHandler.Execute(Commands.CombiMakeReactantSheets);
			// Reactant k of group i goes to row 5 + k, so the first one is in row 5 and its ID in
			// the products table reads 5.
			for (int i = 0; i < reactants.Length; i++)
			{
				sheet = (Worksheet)app.Worksheets[Resources.ReactantWorksheetName + (i + 1)];
				for (int k = 0; k < reactants[i].Length; k++)
				{
					string formula = reactants[i][k].Formula(new List<byte>());
					ClassFactory.CommandHandler.AddPicture(sheet, Encoding.ASCII.GetBytes(MolText.WriteMolfile(reactants[i][k], false)), sheet.get_Range("B" + (5 + k)), formula);
					// The formula is written as the B cell's value as well as the picture's name;
					// Table reads the cell, as in "Use|C2H4O2".
					sheet.get_Range("B" + (5 + k)).Value2 = formula;
					if (use)
						sheet.get_Range("A" + (5 + k)).Value2 = Resources.CombiUseReactant;
				}
			}
			return app.ActiveWorkbook;
		}

		/// <summary> Runs the command; gives the messages it showed, each answered No where it asks (the library is not made). </summary>
		internal static List<string> Run(Commands command)
		{
			return AddInTests.Answering(() => ClassFactory.CommandHandler.Execute(command), null, DialogResult.No);
		}

		/// <summary> The values of a sheet's table from row 4, a row a line, cells separated by "|". </summary>
		internal static string[] Table(Worksheet sheet)
		{
			// Rows run from 4 to the last used row and columns from 1 to the last used column. A
			// used range of rows 1 to 8 gives 1 + 8 - 4 = 5 lines, rows 4 to 8. Empty cells join
			// as empty text.
			Range used = sheet.UsedRange;
			return Enumerable.Range(4, used.Row + used.Rows.Count - 4).Select(row => string.Join("|",
				Enumerable.Range(1, used.Column + used.Columns.Count - 1).Select(column => ((Range)sheet.Cells[row, column]).Value2))).ToArray();
		}

		[Fact]
		public void NewExperimentMakesTheProductOfEachReactantCombinationWithTheReactantIDs()
		{
			ExcelAddIn addIn;
			Workbook book = Prepare(out addIn, true, new[] { Acetic, Formic }, new[] { Methylamine, Ammonia });
			Run(Commands.CombiNewExperiment);

			Worksheet acids = (Worksheet)book.Worksheets["Experiment 1 Reactants1"], amines = (Worksheet)book.Worksheets["Experiment 1 Reactants2"];
			Worksheet products = (Worksheet)book.Worksheets["Experiment 1 Products"];
			Assert.Equal(new[] { "Use|Structure", "Use|C2H4O2", "Use|CH2O2" }, Table(acids));
			Assert.Equal(EvneRexSheetType.ExptReactant, amines.GetCdxlProperty().SheetType);
			Assert.Equal(2, amines.GetCdxlProperty().ReactantIndex);
			string rowNumber = Resources.SelectIDDefaultItemText;
			// With the acid as the outer loop and the amine as the inner one, rows are acid 5 with
			// amine 5 and 6, then acid 6 with amine 5 and 6. That gives the acetic and formic
			// amides in the order C3H7NO, C2H5NO, C2H5NO, CH3NO.
			Assert.Equal(new[] { "Structure|Reactant1 " + rowNumber + "|Reactant2 " + rowNumber, "C3H7NO|5|5", "C2H5NO|5|6", "C2H5NO|6|5", "CH3NO|6|6" }, Table(products));
			Assert.Equal(1, products.GetCdxlProperty().ExperimentIndex);
			Assert.Equal(new[] { acids, amines }, ClassFactory.WorkbookData[book.Name]._Experiments[1]._ExperimentSheets);
		}

		[Fact]
		public void NewExperimentDiscardsDuplicateProductsWhenSetTo()
		{
			ExcelAddIn addIn;
			Workbook book = Prepare(out addIn, true, new[] { Acetic, Acetic }, new[] { Methylamine });
			List<string> said;
			Settings.Default.DiscardDuplicateProducts = true;
			try
			{
				said = Run(Commands.CombiNewExperiment);
			}
			finally
			{
				// Restored even when the command throws, so later tests see the default.
				Settings.Default.DiscardDuplicateProducts = false;
			}
			// Acetic acid in rows 5 and 6 gives the same amide twice; only the product from row 5
			// stays.
			Assert.Equal(new[] { "Structure|Reactant1 " + Resources.SelectIDDefaultItemText + "|Reactant2 " + Resources.SelectIDDefaultItemText, "C3H7NO|5|5" },
				Table((Worksheet)book.Worksheets["Experiment 1 Products"]));
			Assert.Contains(Resources.Msg_ProductsDiscarded, said);
		}

		[Fact]
		public void NewExperimentWithoutReactantsMarkedUseSaysSo()
		{
			ExcelAddIn addIn;
			Workbook book = Prepare(out addIn, false, new[] { Acetic }, new[] { Methylamine });
			Assert.Equal(new[] { Resources.Msg_NoReactants }, Run(Commands.CombiNewExperiment));
			// The count stays at four, so no experiment sheets were added.
			Assert.Equal(4, book.Worksheets.Count);
		}

		[Fact]
		public void ExperimentsAreHiddenAndShown()
		{
			ExcelAddIn addIn;
			Workbook book = Prepare(out addIn, true, new[] { Acetic }, new[] { Methylamine });
			Run(Commands.CombiNewExperiment);
			Run(Commands.CombiNewExperiment);
			Func<int, XlSheetVisibility[]> visibility = n => new[] { " Reactants1", " Reactants2", " Products" }.Select(s => ((Worksheet)book.Worksheets["Experiment " + n + s]).Visible).ToArray();
			XlSheetVisibility[] hidden = { XlSheetVisibility.xlSheetHidden, XlSheetVisibility.xlSheetHidden, XlSheetVisibility.xlSheetHidden };

			// Run right after the second experiment, so the current experiment is number 2, and
			// only its three sheets are hidden.
			addIn.RibbonHandler(new RibbonControlClass("RB13_CombiExperimentHideCurrent"));
			Assert.Equal(hidden, visibility(2));
			Assert.DoesNotContain(XlSheetVisibility.xlSheetHidden, visibility(1));
			addIn.RibbonHandler(new RibbonControlClass("RB13_CombiExperimentShowAll"));
			Assert.DoesNotContain(XlSheetVisibility.xlSheetHidden, visibility(2));
			((Worksheet)book.Worksheets["Experiment 1 Products"]).Activate();
			addIn.RibbonHandler(new RibbonControlClass("RB13_CombiExperimentHideAll"));
			Assert.Equal(hidden, visibility(1));
			Assert.Equal(hidden, visibility(2));
			// Hiding every experiment leaves the combinatorial sheet visible.
			Assert.Equal(XlSheetVisibility.xlSheetVisible, ((Worksheet)book.Worksheets[Resources.CombiWorksheetName]).Visible);
		}

		[Fact]
		public void HighlightRelatedMarksAReactantsProductsAndUnhighlightAllClearsThem()
		{
			ExcelAddIn addIn;
			Workbook book = Prepare(out addIn, true, new[] { Acetic, Formic }, new[] { Methylamine, Ammonia });
			Run(Commands.CombiNewExperiment);
			Worksheet acids = (Worksheet)book.Worksheets["Experiment 1 Reactants1"], products = (Worksheet)book.Worksheets["Experiment 1 Products"];
			// Rows 5 to 8 hold the four products. Interop returns ColorIndex as an object, so it
			// is converted before it is compared with xlColorIndexNone.
			Func<bool[]> highlighted = () => Enumerable.Range(5, 4).Select(row => Convert.ToInt32(products.get_Range("A" + row).Interior.ColorIndex) != (int)XlColorIndex.xlColorIndexNone).ToArray();

			acids.Activate();
			acids.get_Range("B6").Select();
			addIn.RibbonHandler(new RibbonControlClass("RB13_CombiHighlightRelated"));
			// Formic acid (row 6) made the third and fourth products.
			Assert.Equal(new[] { false, false, true, true }, highlighted());
			addIn.RibbonHandler(new RibbonControlClass("RB13_CombiUnHighlightAll"));
			Assert.Equal(new[] { false, false, false, false }, highlighted());
		}

		[Fact]
		public void CombiPreferencesKeepsAChangeOnOkAndDropsItOnCancel()
		{
			ExcelAddIn addIn;
			AddInTests.Connect(out addIn);
			bool before = Settings.Default.ShowFullReaction;
			// Opens the preferences form from the named ribbon control, flips the check box,
			// validates the form's children and clicks the named button.
			Action<string, string> change = (control, button) => AddInTests.Answering(() => addIn.RibbonHandler(new RibbonControlClass(control)), form =>
			{
				CheckBox check = (CheckBox)form.Controls.Find("showFullReactionCheckBox", true).Single();
				check.Checked = !check.Checked;
				form.ValidateChildren();
				((Button)form.Controls.Find(button, true).Single()).PerformClick();
			});
			try
			{
				change("RB13_CombiPreferences", "BaseCancelButton");
				Assert.Equal(before, Settings.Default.ShowFullReaction);
				change("RB13_CombiPreferencesLauncher", "BaseOKButton");
				// Reloading reads the stored value back, so the check shows that OK saved the
				// change rather than only setting it in memory.
				Settings.Default.Reload();
				Assert.Equal(!before, Settings.Default.ShowFullReaction);
			}
			finally
			{
				// Saved again so the stored user settings are left as they were found.
				Settings.Default.ShowFullReaction = before;
				Settings.Default.Save();
			}
		}
	}
}
