/*
 * Keeps the add-in's options as typed properties over ApplicationSettingsBase. Each property reads
 * and writes the base indexer under a key equal to its own name, and casts the stored object back
 * to its type. Callers reach one shared instance through Default, so a value set anywhere is seen
 * by every reader until Reload replaces it. Attributes give each property its scope and default.
 * User-scoped properties have setters, while the two application-scoped ones only have getters.
 */
using System.Configuration;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Properties
{
	/// <summary>
	/// The add-in's settings with their defaults. User settings are kept per user by the settings
	/// provider: Save writes them, Reload reads the saved values back (discarding unsaved changes).
	/// AlignPicture, ImportTableType, SearchResultDisplay, MDLConnTabVersion, CopyToMSWordAs,
	/// PlateRowLabel, PlateColumnLabel and AssignCompoundsFrom hold the value of an opt* enum.
	/// </summary>
	internal sealed class Settings : ApplicationSettingsBase
	{
		/// <summary>
		/// Built once, when the type is first used. Synchronized wraps the instance so that reads
		/// and writes from several threads are serialized through the base class. The cast restores
		/// the Settings type, since the wrapper is returned as the base type.
		/// </summary>
		private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

		public static Settings Default
		{
			get { return defaultInstance; }
		}

		/// <summary>
		/// The default is text that the settings system converts to the property type, so "True"
		/// yields true for a user with no saved value. Every default in this class goes through
		/// that conversion.
		/// </summary>
		[UserScopedSetting, DefaultSettingValue("True")]
		public bool AutoGeneratePictures
		{
			// The key must match the property name exactly: the base class finds the property
			// metadata by this string and throws SettingsPropertyNotFoundException when none
			// exists. The cast unboxes a value the settings system has already converted to bool.
			get { return (bool)this["AutoGeneratePictures"]; }
			set { this["AutoGeneratePictures"] = value; }
		}

		[UserScopedSetting, DefaultSettingValue("True")]
		public bool AutoFormatFormulaColumn
		{
			get { return (bool)this["AutoFormatFormulaColumn"]; }
			set { this["AutoFormatFormulaColumn"] = value; }
		}

		[UserScopedSetting, DefaultSettingValue("True")]
		public bool AlwaysFormatFormula
		{
			get { return (bool)this["AlwaysFormatFormula"]; }
			set { this["AlwaysFormatFormula"] = value; }
		}

		/// <summary>
		/// Stored as a plain int: the setter accepts any integer, and nothing here ties it to a
		/// defined member of the enum.
		/// </summary>
		[UserScopedSetting, DefaultSettingValue("0")]
		public int AlignPicture
		{
			get { return (int)this["AlignPicture"]; }
			set { this["AlignPicture"] = value; }
		}

		[UserScopedSetting, DefaultSettingValue("")]
		public string DefaultStyleSheet
		{
			get { return (string)this["DefaultStyleSheet"]; }
			set { this["DefaultStyleSheet"] = value; }
		}

		[UserScopedSetting, DefaultSettingValue("True")]
		public bool DoubleClickToAddMolecule
		{
			get { return (bool)this["DoubleClickToAddMolecule"]; }
			set { this["DoubleClickToAddMolecule"] = value; }
		}

		[UserScopedSetting, DefaultSettingValue("True")]
		public bool AskBeforeClearingCells
		{
			get { return (bool)this["AskBeforeClearingCells"]; }
			set { this["AskBeforeClearingCells"] = value; }
		}

		[UserScopedSetting, DefaultSettingValue("False")]
		public bool AskBeforeAddingMolecule
		{
			get { return (bool)this["AskBeforeAddingMolecule"]; }
			set { this["AskBeforeAddingMolecule"] = value; }
		}

		[UserScopedSetting, DefaultSettingValue("False")]
		public bool UseFileNameInLoadMolecule
		{
			get { return (bool)this["UseFileNameInLoadMolecule"]; }
			set { this["UseFileNameInLoadMolecule"] = value; }
		}

		[UserScopedSetting, DefaultSettingValue("1")]
		public int TableHeaderFormatStyle
		{
			get { return (int)this["TableHeaderFormatStyle"]; }
			set { this["TableHeaderFormatStyle"] = value; }
		}

		[UserScopedSetting, DefaultSettingValue("0")]
		public int ImportTableType
		{
			get { return (int)this["ImportTableType"]; }
			set { this["ImportTableType"] = value; }
		}

		[UserScopedSetting, DefaultSettingValue("False")]
		public bool DoDirectImportOfCFDB
		{
			get { return (bool)this["DoDirectImportOfCFDB"]; }
			set { this["DoDirectImportOfCFDB"] = value; }
		}

		/// <summary>
		/// Like the other ints, the default 1000 is parsed from its text on first read and stays in
		/// effect until a user value is saved.
		/// </summary>
		[UserScopedSetting, DefaultSettingValue("1000")]
		public int AskIfImportingCount
		{
			get { return (int)this["AskIfImportingCount"]; }
			set { this["AskIfImportingCount"] = value; }
		}

		[UserScopedSetting, DefaultSettingValue("0")]
		public int SearchResultDisplay
		{
			get { return (int)this["SearchResultDisplay"]; }
			set { this["SearchResultDisplay"] = value; }
		}

		[UserScopedSetting, DefaultSettingValue("0")]
		public int MDLConnTabVersion
		{
			get { return (int)this["MDLConnTabVersion"]; }
			set { this["MDLConnTabVersion"] = value; }
		}

		[UserScopedSetting, DefaultSettingValue("")]
		public string MDLStructureComment
		{
			get { return (string)this["MDLStructureComment"]; }
			set { this["MDLStructureComment"] = value; }
		}

		[UserScopedSetting, DefaultSettingValue("0")]
		public int CopyToMSWordAs
		{
			get { return (int)this["CopyToMSWordAs"]; }
			set { this["CopyToMSWordAs"] = value; }
		}

		/// <summary>
		/// Starts at 1 while PlateColumnLabel starts at 0, so the row and column labels default to
		/// different values of their enum.
		/// </summary>
		[UserScopedSetting, DefaultSettingValue("1")]
		public int PlateRowLabel
		{
			get { return (int)this["PlateRowLabel"]; }
			set { this["PlateRowLabel"] = value; }
		}

		[UserScopedSetting, DefaultSettingValue("0")]
		public int PlateColumnLabel
		{
			get { return (int)this["PlateColumnLabel"]; }
			set { this["PlateColumnLabel"] = value; }
		}

		[UserScopedSetting, DefaultSettingValue("0")]
		public int AssignCompoundsFrom
		{
			get { return (int)this["AssignCompoundsFrom"]; }
			set { this["AssignCompoundsFrom"] = value; }
		}

		[UserScopedSetting, DefaultSettingValue("False")]
		public bool ShowFullReaction
		{
			get { return (bool)this["ShowFullReaction"]; }
			set { this["ShowFullReaction"] = value; }
		}

		[UserScopedSetting, DefaultSettingValue("True")]
		public bool AddInstToCombiSheet
		{
			get { return (bool)this["AddInstToCombiSheet"]; }
			set { this["AddInstToCombiSheet"] = value; }
		}

		[UserScopedSetting, DefaultSettingValue("False")]
		public bool DiscardDuplicateProducts
		{
			get { return (bool)this["DiscardDuplicateProducts"]; }
			set { this["DiscardDuplicateProducts"] = value; }
		}

		[UserScopedSetting, DefaultSettingValue("")]
		public string ReactantIDColumnHeader
		{
			get { return (string)this["ReactantIDColumnHeader"]; }
			set { this["ReactantIDColumnHeader"] = value; }
		}

		[UserScopedSetting, DefaultSettingValue("")]
		public string CombiSearchDBList
		{
			get { return (string)this["CombiSearchDBList"]; }
			set { this["CombiSearchDBList"] = value; }
		}

		[UserScopedSetting, DefaultSettingValue("True")]
		public bool CombiSearchChemFinder
		{
			get { return (bool)this["CombiSearchChemFinder"]; }
			set { this["CombiSearchChemFinder"] = value; }
		}

		[UserScopedSetting, DefaultSettingValue("10000")]
		public int MaxGDIObjects
		{
			get { return (int)this["MaxGDIObjects"]; }
			set { this["MaxGDIObjects"] = value; }
		}

		/// <summary>
		/// Application-scoped and read-only here: it has no setter, and Save writes only
		/// user-scoped values, so the value comes from the default or the application's
		/// configuration. It is kept as the string "22.0", not as a number.
		/// </summary>
		[ApplicationScopedSetting, DefaultSettingValue("22.0")]
		public string RegistryVersionString
		{
			get { return (string)this["RegistryVersionString"]; }
		}

		/// <summary>
		/// Also application-scoped with no setter, so every user reads the same text.
		/// </summary>
		[ApplicationScopedSetting, DefaultSettingValue("LanveTec.ChemScript22")]
		public string ChemScriptCheckAssembly
		{
			get { return (string)this["ChemScriptCheckAssembly"]; }
		}
	}
}
