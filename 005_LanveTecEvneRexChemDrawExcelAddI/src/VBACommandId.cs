namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
	/// <summary>
	/// The ids of the internal commands VBACallbackHandler.ProcessInternalCommand routes, as the
	/// macro file sends them.
	/// </summary>
	internal static class VBACommandId
	{
		public const int DeleteFormulas = 1002;
		public const int Cut = 1004;
		public const int Copy = 1005;
		public const int Paste = 1006;
		public const int Sort = 1007;
		public const int SortAscending = 1008;
		public const int SortDescending = 1009;
	}
}
