// STAND-IN for the product's licence service (the activation server and the locally stored
// activation that the drivers, the ChemDraw wrapper and the ChemDraw control ask). It is not the
// real service: it always answers "not activated", and no key, setting, file or environment
// variable turns it on.
namespace LanveTec.EvneRex.Licensing
{
	public static class LicenceService
	{
		/// <summary> Whether the named product (e.g. "EvneRexProfessional") is activated here. </summary>
		public static bool IsActivated(string product)
		{
			return false;
		}
	}
}
