namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Services
{
	/// <summary>
	/// The CoreChemistry property engines COEAServerManager initializes; All initializes every one.
	/// </summary>
	internal enum COEADriverType
	{
		All,
		ChemPropPro,
		ChemPropStd,
		LogP,
		MolNet,
		Topological
	}
}
