/*
 * Presents the add-in's stored settings in the shapes the preference dialogs bind to. Enum-backed
 * settings are stored as ints and shown as member-name strings, and boolean settings as check
 * states. Every setter writes straight into Settings.Default and nothing here saves, so the
 * dialog's caller still decides whether to save or reload. The two name lists tie each dialog
 * page's reset button to the settings that page shows.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Windows.Forms;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Properties;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
	/// <summary>
	/// The options the preference dialogs bind to. Each property reads and writes its setting in
	/// Settings.Default, so the dialog's caller saves them or reloads them to drop the changes. The
	/// combo box options are the names of the opt* enum members and the check box options check
	/// states (which the dialogs bind to their boxes' CheckState); ImportTable,
	/// RecordImportCount and AddInstructionsToEverySheet are the settings ImportTableType,
	/// AskIfImportingCount and AddInstToCombiSheet.
	/// </summary>
	internal class AddInOption
	{
		/// <summary>
		/// These names are looked up as strings in Settings.Default.Properties, so each must match
		/// a setting name exactly. The list covers both the General and the Import and export
		/// regions.
		/// </summary>
		private static readonly string[] GeneralSettings = { "AlignPicture", "AutoGeneratePictures", "DefaultStyleSheet", "DoubleClickToAddMolecule",
			"AskBeforeAddingMolecule", "AskBeforeClearingCells", "UseFileNameInLoadMolecule", "ImportTableType", "AskIfImportingCount",
			"SearchResultDisplay", "MDLConnTabVersion", "CopyToMSWordAs" };
		/// <summary>
		/// This list holds the setting name AddInstToCombiSheet, not the property name
		/// AddInstructionsToEverySheet, because the lookup goes by setting name.
		/// </summary>
		private static readonly string[] CombiSettings = { "PlateRowLabel", "PlateColumnLabel", "AssignCompoundsFrom", "ShowFullReaction",
			"AddInstToCombiSheet", "DiscardDuplicateProducts" };

		#region General
		public string AlignPicture
		{
			// The stored int is cast to the enum without a check. A value with no matching member
			// comes back as its number in text, e.g. 7 gives "7".
			get { return ((optAlignPictures)Settings.Default.AlignPicture).ToString(); }
			// A name that is not a member makes Enum.Parse throw before the assignment, so the
			// stored value stays unchanged.
			set { Settings.Default.AlignPicture = EnumValue<optAlignPictures>(value, Settings.Default.AlignPicture); }
		}

		public CheckState AutoGeneratePictures
		{
			get { return Settings.Default.AutoGeneratePictures ? CheckState.Checked : CheckState.Unchecked; }
			// Only Checked stores true; Unchecked and Indeterminate both store false.
			set { Settings.Default.AutoGeneratePictures = value == CheckState.Checked; }
		}

		public string DefaultStyleSheet
		{
			get { return Settings.Default.DefaultStyleSheet; }
			set { Settings.Default.DefaultStyleSheet = value; }
		}

		public CheckState DoubleClickToAddMolecule
		{
			get { return Settings.Default.DoubleClickToAddMolecule ? CheckState.Checked : CheckState.Unchecked; }
			set { Settings.Default.DoubleClickToAddMolecule = value == CheckState.Checked; }
		}

		public CheckState AskBeforeAddingMolecule
		{
			get { return Settings.Default.AskBeforeAddingMolecule ? CheckState.Checked : CheckState.Unchecked; }
			set { Settings.Default.AskBeforeAddingMolecule = value == CheckState.Checked; }
		}

		public CheckState AskBeforeClearingCells
		{
			get { return Settings.Default.AskBeforeClearingCells ? CheckState.Checked : CheckState.Unchecked; }
			set { Settings.Default.AskBeforeClearingCells = value == CheckState.Checked; }
		}

		public CheckState UseFileNameInLoadMolecule
		{
			get { return Settings.Default.UseFileNameInLoadMolecule ? CheckState.Checked : CheckState.Unchecked; }
			set { Settings.Default.UseFileNameInLoadMolecule = value == CheckState.Checked; }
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
			// Unlike the other options, this number passes through unconverted, because its
			// setting is a plain int.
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

		public CheckState ShowFullReaction
		{
			get { return Settings.Default.ShowFullReaction ? CheckState.Checked : CheckState.Unchecked; }
			set { Settings.Default.ShowFullReaction = value == CheckState.Checked; }
		}

		public CheckState AddInstructionsToEverySheet
		{
			get { return Settings.Default.AddInstToCombiSheet ? CheckState.Checked : CheckState.Unchecked; }
			set { Settings.Default.AddInstToCombiSheet = value == CheckState.Checked; }
		}

		public CheckState DiscardDuplicateProducts
		{
			get { return Settings.Default.DiscardDuplicateProducts ? CheckState.Checked : CheckState.Unchecked; }
			set { Settings.Default.DiscardDuplicateProducts = value == CheckState.Checked; }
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

		/// <summary>
		/// The names are read in array order, and each reset replaces the live value without saving
		/// it.
		/// </summary>
		private static void SetDefaultValues(string[] names)
		{
			foreach (string name in names)
			{
				SettingsProperty property = Settings.Default.Properties[name];
				// Default values are kept as invariant strings, so the converter for the setting's
				// own type parses them back, e.g. "True" to true for a bool or "0" to 0 for an
				// int.
				Settings.Default[name] = TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString((string)property.DefaultValue);
			}
		}

		/// <summary>
		/// The value of the enum member named; a combo box without a selection (null) keeps the current value.
		/// </summary>
		private static int EnumValue<T>(string memberName, int current)
		{
			// For example, EnumValue<optLabelType>(null, 2) returns 2. Parsing is case-sensitive,
			// and a numeric string such as "1" is also accepted by Enum.Parse.
			return memberName == null ? current : (int)Enum.Parse(typeof(T), memberName);
		}
	}
}
