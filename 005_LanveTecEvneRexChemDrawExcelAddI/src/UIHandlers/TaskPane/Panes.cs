namespace LanveTec.EvneRex.ChemDrawExcelAddIn.UIHandlers.TaskPane
{
	/// <summary>
	/// The task panes the add-in shows.
	/// </summary>
	internal enum Panes
	{
		Functions,
		Search,
		CombiChem
	}
}
