using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using LanveTec.EvneRex.ChemDrawExcelAddIn;
using LanveTec.EvneRex.ChemDrawExcelAddIn.OfficeCOM;
using Microsoft.Office.Core;
using LanveTec.EvneRex.Interop.AxChemDrawControl;
using Microsoft.Office.Interop.Excel;
using Xunit;
using Resources = LanveTec.EvneRex.ChemDrawExcelAddIn.Resources;

namespace LanveTec.Tests
{
	/// <summary>
	/// Structure search in a table (the Search pane's Search button, StartSearch) and Clear Searches, on a table of
	/// ethanol, phenol and toluene loaded as the SDK call LoadMolecule loads them.
	/// </summary>
	public class SearchTests
	{
		static string Example(string file, [CallerFilePath] string source = "")
		{
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", "..", "examples", "ExcelHost", file));
		}

		/// <summary> The add-in over a new Excel whose sheet holds the table A1:A4, the Search pane opened by the ribbon command. </summary>
		static Worksheet Table(string searchCommand, out ExcelAddIn addIn)
		{
			ApplicationClass app = AddInTests.Connect(out addIn);
			Worksheet sheet = (Worksheet)app.ActiveSheet;
			sheet.get_Range("A1").Value2 = "Structure";
			string[] files = { "ethanol.mol", "phenol.mol", "toluene.mol" };
			for (int i = 0; i < files.Length; i++)
				Assert.Equal(new object[] { true }, addIn.Execute(3005, new object[] { Example(files[i]), "A" + (i + 2), sheet.Name }));
			sheet.get_Range("A2").Select();
			addIn.RibbonHandler(new RibbonControlClass("RB13_" + searchCommand));
			return sheet;
		}

		/// <summary> The user draws the query (a structure file) and clicks Search, which the licence stand-in leaves disabled. </summary>
		static void Search(string queryFile)
		{
			Control pane = ExcelAddIn.TaskPaneController.Search;
			((AxChemDrawCtl)pane.Controls.Find("cdaxQuery", true).Single()).set_Data("chemical/x-mdl-molfile", File.ReadAllText(Example(queryFile)));
			typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pane.Controls.Find("btnSearch", true).Single(), new object[] { EventArgs.Empty });
		}

		static bool Hidden(Worksheet sheet, int row)
		{
			return (double)sheet.get_Range(row + ":" + row).Height == 0;
		}

		[Fact]
		public void RGroupAnalysisKeepsTheHitsWithTheirSubstituents()
		{
			ExcelAddIn addIn;
			Worksheet sheet = Table("RGroupAnalysis", out addIn);
			Search("benzene-r1.mol");

			Assert.Equal(new object[] { "Structure", Resources.MatchingColumnName, "R1" }, new[] { "A1", "B1", "C1" }.Select(a => sheet.get_Range(a).Value2));
			// Ethanol has no benzene ring and is filtered out; phenol carries OH and toluene CH3 at R1.
			Assert.Equal(new[] { true, false, false }, new[] { 2, 3, 4 }.Select(r => Hidden(sheet, r)));
			Assert.Equal(new object[] { null, true, true }, new[] { "B2", "B3", "B4" }.Select(a => sheet.get_Range(a).Value2));
			Assert.Equal("HO", sheet.get_Range("C3").Value2);
			Assert.Equal("CH3", sheet.get_Range("C4").Value2);
			Assert.Equal(sheet.get_Range("C4").GetCellData().ObjectName, sheet.Shapes.Cast<Shape>().Single(s => s.TopLeftCell.get_Address(false, false) == "C4").Name);
		}

		[Fact]
		public void ClearSearchesPutsTheTableBackAfterASimilaritySearch()
		{
			ExcelAddIn addIn;
			Worksheet sheet = Table("SimilaritySearch", out addIn);
			Func<string> layout = () => string.Join("\n", sheet.UsedRange.Cells.Cast<Range>().Select(c => c.get_Address(false, false) + " " + c.Value2 + " " + c.Comment?.Text())
				.Concat(sheet.Shapes.Cast<Shape>().Select(s => s.Name + " " + s.TopLeftCell.get_Address(false, false) + " " + s.Width + " " + s.Height)));
			string before = layout();
			((NumericUpDown)ExcelAddIn.TaskPaneController.Search.Controls.Find("nudSimilarity", true).Single()).Value = 50;
			Search("benzene.mol");
			// Only toluene is at least 50% like benzene.
			Assert.Equal(Resources.SimilarityColumnName, sheet.get_Range("B1").Value2);
			Assert.Equal(new[] { true, true, false }, new[] { 2, 3, 4 }.Select(r => Hidden(sheet, r)));

			addIn.RibbonHandler(new RibbonControlClass("RB13_ClearSearches"));
			Assert.Equal(before, layout());
			Assert.False(sheet.AutoFilterMode);
			Assert.DoesNotContain(true, new[] { 2, 3, 4 }.Select(r => Hidden(sheet, r)));
		}
	}
}
