// STAND-IN for the product's installed COEA property-engine drivers (ChemPropStd, ChemPropPro, CLogP,
// MolNet and MolTopology). The Excel add-in (005, Services/COEAServerManager) looks in the folder that
// the registry's COEA "Directory" value names for LanveTec.EvneRex.*.dll files that export one type
// named Driver, and picks the engine by the file's name; the engines themselves are the CoreChemistry
// stand-in's. This assembly is only that marker: the build copies it under the five file names
// (COEADrivers.csproj), and stubs/Registry/register-coea.sh registers its folder.
namespace LanveTec.EvneRex.COEADrivers
{
	public class Driver
	{
	}
}
