using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LanveTec.EvneRex.ChemDrawExcelAddIn;
using LanveTec.EvneRex.ChemDrawExcelAddIn.CommandHandlers;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace LanveTec.Tests
{
	/// <summary>
	/// The add-in's SMILES, Name and InChI To Molecule: text cells made structure cells.
	/// </summary>
	public class TextToStructureTests
	{
		[Fact]
		public void SmilesCellsBecomeStructureCells()
		{
			ExcelAddIn addIn;
			ApplicationClass app = AddInTests.Connect(out addIn);
			Worksheet sheet = (Worksheet)app.ActiveSheet;
			Range cell = sheet.get_Range("A1");
			cell.Value2 = "c1ccccc1O";
			cell.Select();

			Assert.True(ClassFactory.CommandHandler.Execute(Commands.SMILESToMolecule));
			Assert.Equal("C6H6O", cell.Value2);
			Assert.True(cell.GetCellData().IsCDXLComment);
			Assert.Equal(sheet.Shapes.Item(1).Name, cell.GetCellData().ObjectName);
			// Undo gives the text back.
			ClassFactory.CommandHandler.Execute(Commands.DoUndo);
			Assert.Equal("c1ccccc1O", cell.Value2);
			Assert.Null(cell.Comment);
		}

		[Fact]
		public void TextThatDoesNotConvertIsLeftAndReported()
		{
			ExcelAddIn addIn;
			ApplicationClass app = AddInTests.Connect(out addIn);
			addIn.RibbonHandler(new RibbonControlClass("RB13_NewWorksheet"));
			Worksheet sheet = (Worksheet)app.ActiveSheet;
			sheet.get_Range("A1").Value2 = "C1CC";

			// The SDK call SMILES To Molecule: cell and sheet.
			List<string> shown = AddInTests.Answering(() => addIn.Execute(3009, new object[] { "A1", sheet.Name }));
			Assert.Equal("C1CC", sheet.get_Range("A1").Value2);
			Assert.Null(sheet.get_Range("A1").Comment);
			Assert.Equal(new[] { Resources.Msg_ProblemStructure }, shown);
		}
	}
}
