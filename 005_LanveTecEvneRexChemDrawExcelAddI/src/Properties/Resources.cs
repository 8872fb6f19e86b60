namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Properties
{
	/// <summary>
	/// The add-in's resources under the name Properties.Resources, which part of the code uses.
	/// </summary>
	internal class Resources : LanveTec.EvneRex.ChemDrawExcelAddIn.Resources
	{
	}
}
