using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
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
		public void RedoOffersNoCommandUndoneBeforeANewOne()
		{
			ExcelAddIn addIn;
			ApplicationClass app = AddInTests.Connect(out addIn);
			Worksheet sheet = (Worksheet)app.ActiveSheet;
			Action<string, string> convert = (address, smiles) =>
			{
				Range cell = sheet.get_Range(address);
				cell.Value2 = smiles;
				cell.Select();
				ClassFactory.CommandHandler.Execute(Commands.SMILESToMolecule);
			};
			// Excel's Undo and Repeat items are brought up to date 100 ms after an undo or a redo.
			Action<Commands> run = command =>
			{
				ClassFactory.CommandHandler.Execute(command);
				Thread.Sleep(300);
			};
			convert("A1", "C");
			convert("A2", "CC");
			convert("A3", "CCC");
			run(Commands.DoUndo);
			run(Commands.DoUndo);
			// The new command drops the two undone ones, so once it is undone and redone nothing is left to redo.
			convert("A4", "CCCC");
			run(Commands.DoUndo);
			run(Commands.DoRedo);
			Assert.Equal("C4H10", sheet.get_Range("A4").Value2);
			Assert.Equal("CCC", sheet.get_Range("A3").Value2);
			Assert.Equal(string.Empty, app.RepeatText);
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
