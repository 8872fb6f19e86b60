using LanveTec.EvneRex.COEA;

namespace LanveTec.Tests
{
	/// <summary> The application's side of a job: hands the driver one CEXML structure. </summary>
	class Agent : IAppAgent
	{
		string structure;
		public Agent(string s) { structure = s; }
		public string AppName() { return "test"; }
		public CEXML GetStructure() { return new CEXML(structure); }
		public bool IsBlankModel() { return false; }
	}
}
