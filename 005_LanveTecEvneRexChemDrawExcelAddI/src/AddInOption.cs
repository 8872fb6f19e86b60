using System;
using System.ComponentModel;
using System.Configuration;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Properties;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
	/// <summary>
	/// The options the preference dialogs bind to. Each property reads and writes its setting in
	/// Settings.Default, so the dialog's caller saves them or reloads them to drop the changes. The
	/// combo box options are the names of the opt* enum members; ImportTable,
	/// RecordImportCount and AddInstructionsToEverySheet are the settings ImportTableType,
	/// AskIfImportingCount and AddInstToCombiSheet.
	/// </summary>
	internal class AddInOption
	{
		private static readonly string[] GeneralSettings = { "AlignPicture", "AutoGeneratePictures", "DefaultStyleSheet", "DoubleClickToAddMolecule",
			"AskBeforeAddingMolecule", "AskBeforeClearingCells", "UseFileNameInLoadMolecule", "ImportTableType", "AskIfImportingCount",
			"SearchResultDisplay", "MDLConnTabVersion", "CopyToMSWordAs" };
		private static readonly string[] CombiSettings = { "PlateRowLabel", "PlateColumnLabel", "AssignCompoundsFrom", "ShowFullReaction",
			"AddInstToCombiSheet", "DiscardDuplicateProducts" };

		#region General
		public string AlignPicture
		{
			get { return ((optAlignPictures)Settings.Default.AlignPicture).ToString(); }
			set { Settings.Default.AlignPicture = EnumValue<optAlignPictures>(value, Settings.Default.AlignPicture); }
		}

		public bool AutoGeneratePictures
		{
			get { return Settings.Default.AutoGeneratePictures; }
			set { Settings.Default.AutoGeneratePictures = value; }
		}

		public string DefaultStyleSheet
		{
			get { return Settings.Default.DefaultStyleSheet; }
			set { Settings.Default.DefaultStyleSheet = value; }
		}

		public bool DoubleClickToAddMolecule
		{
			get { return Settings.Default.DoubleClickToAddMolecule; }
			set { Settings.Default.DoubleClickToAddMolecule = value; }
		}

		public bool AskBeforeAddingMolecule
		{
			get { return Settings.Default.AskBeforeAddingMolecule; }
			set { Settings.Default.AskBeforeAddingMolecule = value; }
		}

		public bool AskBeforeClearingCells
		{
			get { return Settings.Default.AskBeforeClearingCells; }
			set { Settings.Default.AskBeforeClearingCells = value; }
		}

		public bool UseFileNameInLoadMolecule
		{
			get { return Settings.Default.UseFileNameInLoadMolecule; }
			set { Settings.Default.UseFileNameInLoadMolecule = value; }
		}
		#endregion

		#region Import and export
		public string ImportTable
		{
			get { return ((optImportTables)Settings.Default.ImportTableType).ToString(); }
			set { Settings.Default.ImportTableType = EnumValue<optImportTables>(value, Settings.Default.ImportTableType); }
		}

		public int RecordImportCount
		{
			get { return Settings.Default.AskIfImportingCount; }
			set { Settings.Default.AskIfImportingCount = value; }
		}

		public string SearchResultDisplay
		{
			get { return ((optSearchResultDisplay)Settings.Default.SearchResultDisplay).ToString(); }
			set { Settings.Default.SearchResultDisplay = EnumValue<optSearchResultDisplay>(value, Settings.Default.SearchResultDisplay); }
		}

		public string MDLConnTabVersion
		{
			get { return ((optMDLConnTabVersion)Settings.Default.MDLConnTabVersion).ToString(); }
			set { Settings.Default.MDLConnTabVersion = EnumValue<optMDLConnTabVersion>(value, Settings.Default.MDLConnTabVersion); }
		}

		public string CopyToMSWordAs
		{
			get { return ((optCopyToMSWordAs)Settings.Default.CopyToMSWordAs).ToString(); }
			set { Settings.Default.CopyToMSWordAs = EnumValue<optCopyToMSWordAs>(value, Settings.Default.CopyToMSWordAs); }
		}
		#endregion

		#region Combi
		public string PlateRowLabel
		{
			get { return ((optLabelType)Settings.Default.PlateRowLabel).ToString(); }
			set { Settings.Default.PlateRowLabel = EnumValue<optLabelType>(value, Settings.Default.PlateRowLabel); }
		}

		public string PlateColumnLabel
		{
			get { return ((optLabelType)Settings.Default.PlateColumnLabel).ToString(); }
			set { Settings.Default.PlateColumnLabel = EnumValue<optLabelType>(value, Settings.Default.PlateColumnLabel); }
		}

		public string AssignCompoundsFrom
		{
			get { return ((optAssignType)Settings.Default.AssignCompoundsFrom).ToString(); }
			set { Settings.Default.AssignCompoundsFrom = EnumValue<optAssignType>(value, Settings.Default.AssignCompoundsFrom); }
		}

		public bool ShowFullReaction
		{
			get { return Settings.Default.ShowFullReaction; }
			set { Settings.Default.ShowFullReaction = value; }
		}

		public bool AddInstructionsToEverySheet
		{
			get { return Settings.Default.AddInstToCombiSheet; }
			set { Settings.Default.AddInstToCombiSheet = value; }
		}

		public bool DiscardDuplicateProducts
		{
			get { return Settings.Default.DiscardDuplicateProducts; }
			set { Settings.Default.DiscardDuplicateProducts = value; }
		}
		#endregion

		/// <summary>
		/// Puts the general and import/export options back to their default values.
		/// </summary>
		public void SetGeneralDefaultValues()
		{
			SetDefaultValues(GeneralSettings);
		}

		/// <summary>
		/// Puts the plate and combinatorial options back to their default values.
		/// </summary>
		public void SetCombiDefaultValues()
		{
			SetDefaultValues(CombiSettings);
		}

		private static void SetDefaultValues(string[] names)
		{
			foreach (string name in names)
			{
				SettingsProperty property = Settings.Default.Properties[name];
				Settings.Default[name] = TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString((string)property.DefaultValue);
			}
		}

		/// <summary>
		/// The value of the enum member named; a combo box without a selection (null) keeps the current value.
		/// </summary>
		private static int EnumValue<T>(string memberName, int current)
		{
			return memberName == null ? current : (int)Enum.Parse(typeof(T), memberName);
		}
	}
}
