/*
 * A search pane built around a ChemDraw query control. Edit makes the control editable and opens
 * its out-of-place editor, and HideCdaxToolbar sets it back to view-only. Search records the
 * query's CDX bytes in _searches when the drawing has atoms, then runs the StartSearch command.
 * The Searches drop-down is rebuilt from that list each time it opens, and picking an entry loads
 * those bytes back into the query control. GetSearchData packs the query and the pane's options
 * into a SearchData.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LanveTec.EvneRex.ChemDrawExcelAddIn.CommandHandlers;
using LanveTec.EvneRex.Interop.AxChemDrawControl;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Controls
{
	/// <summary>
	/// The Search task pane: the query structure (edited in the ChemDraw control), the search type
	/// (full structure or substructure, or similarity), the hit filter and sort order, R-group
	/// analysis, and the Search button that runs the StartSearch command. The queries searched are
	/// kept in the Searches list to be loaded again.
	/// </summary>
	[ComVisible(true), Guid("4C6B5567-4307-4F06-B631-2E173C6F6AF5"), ProgId("ChemDrawExcel.SearchControl")]
	public class SearchControl : TaskPaneControl
	{
		/// <summary>
		/// Entries are only ever appended, so searching the same query twice gives it two entries
		/// in the drop-down.
		/// </summary>
		private readonly List<byte[]> _searches = new List<byte[]>();

		public SearchControl()
		{
			InitializeComponent();
		}

		#region Public Methods
		public void EnableSearchButton(bool enable)
		{
			btnSearch.Enabled = enable;
		}

		/// <summary>
		/// Selects (or clears) the R-group analysis option.
		/// </summary>
		public void EnableRGroupAnalysisButton(bool enable)
		{
			chkRGroupAnalysis.Checked = enable;
		}

		/// <summary>
		/// Shows the normal search options (true) or the similarity search options (false).
		/// </summary>
		public void SelectSearchOption(bool normalSearch)
		{
			tcSearch.SelectedTab = normalSearch ? tpNormal : tpSimilarity;
		}

		/// <summary>
		/// Ends editing in the query control, which hides its drawing tools.
		/// </summary>
		public void HideCdaxToolbar()
		{
			cdaxQuery.ViewOnly = true;
		}

		/// <summary>
		/// The query structure (CDX) and the options the pane shows, as the search reads them: the
		/// Similarity page asks for a similarity search at its percentage, the Normal page for a
		/// full structure or substructure search.
		/// </summary>
		internal SearchData GetSearchData()
		{
			// The cast assumes cboSort's item order matches the SortType values; the list is a
			// DropDownList that starts at NoSort, so an index is always selected.
			SearchData searchData = new SearchData
			{
				IncludeHits = rdoIncludeHits.Checked,
				sortType = (SortType)cboSort.SelectedIndex,
				moleculeData = cdaxQuery.get_Data("chemical/x-cdx"),
				RGroupAnalysis = chkRGroupAnalysis.Checked
			};
			// FullStructure false means substructure, because the two radio buttons share grpType.
			// SimThreshold is copied from the spinner (1–100, default 90) whichever tab is
			// showing.
			searchData.searchInfo.FullStructure = rdoFullStructure.Checked;
			searchData.searchInfo.Similarity = tcSearch.SelectedTab == tpSimilarity;
			searchData.searchInfo.SimThreshold = (int)nudSimilarity.Value;
			return searchData;
		}

		public override void LocalizeSpecial(Control ctl)
		{
			// Toolbar items are not child controls, so they are localized here by item name. The
			// tooltip gets the same text because the buttons show only their images.
			if (ctl == tsQuery)
			{
				foreach (ToolStripItem item in tsQuery.Items)
					item.Text = item.ToolTipText = LocalizationProvider.GetLocalizedString(item.Name, item.Text);
			}
		}
		#endregion

		#region Event Handlers
		private void tbEdit_Click(object sender, EventArgs e)
		{
			cdaxQuery.ViewOnly = false;
			cdaxQuery.EditOutOfPlaceRun();
		}

		private void tbClear_Click(object sender, EventArgs e)
		{
			cdaxQuery.Objects.Clear();
		}

		private void tbSearches_DropDownOpening(object sender, EventArgs e)
		{
			// The list is rebuilt on every opening so that it includes searches added since it
			// last opened. An empty history shows one disabled placeholder item.
			tbSearches.DropDownItems.Clear();
			if (_searches.Count == 0)
				tbSearches.DropDownItems.Add(Resources.Msg_SearchListEmpty).Enabled = false;
			// Walking backwards lists the newest search first; with three searches the items come
			// from indices 2, 1, 0.
			for (int i = _searches.Count - 1; i >= 0; i--)
			{
				byte[] query = _searches[i];
				byte[] formatFlags;
				string formula = ClassFactory.CommandHandler.GetFormulaFromClipboardMol(query, out formatFlags);
				// query is declared inside the loop, so each item's handler captures its own bytes
				// rather than the last ones.
				tbSearches.DropDownItems.Add(formula, null, (s, args) => cdaxQuery.set_Data("chemical/x-cdx", query));
			}
		}

		private void btnSearch_Click(object sender, EventArgs e)
		{
			// A drawing with no atoms is not added to the history, but the search command still
			// runs.
			if (cdaxQuery.Objects.Atoms.Count > 0)
				_searches.Add((byte[])cdaxQuery.get_Data("chemical/x-cdx"));
			ClassFactory.CommandHandler.Execute(Commands.StartSearch);
		}
		#endregion

		#region Layout
		private ToolStrip tsQuery;
		private ToolStripButton tbEdit;
		private ToolStripButton tbClear;
		private ToolStripDropDownButton tbSearches;
		private AxChemDrawCtl cdaxQuery;
		private TabControl tcSearch;
		private TabPage tpNormal;
		private TabPage tpSimilarity;
		private GroupBox grpType;
		private RadioButton rdoFullStructure;
		private RadioButton rdoSubStructure;
		private GroupBox grpSimilarity;
		private Label lblSimPercent;
		private NumericUpDown nudSimilarity;
		private GroupBox grpFilter;
		private RadioButton rdoIncludeHits;
		private RadioButton rdoExcludeHits;
		private GroupBox grpSortResult;
		private ComboBox cboSort;
		private CheckBox chkRGroupAnalysis;
		private Button btnSearch;

		private void InitializeComponent()
		{
			SuspendLayout();
			tbEdit = new ToolStripButton("Edit", Resources.Edit.ToBitmap(), tbEdit_Click, "tbEdit") { DisplayStyle = ToolStripItemDisplayStyle.Image };
			tbClear = new ToolStripButton("Clear", Resources.Clear.ToBitmap(), tbClear_Click, "tbClear") { DisplayStyle = ToolStripItemDisplayStyle.Image };
			tbSearches = new ToolStripDropDownButton("Searches", Resources.Find.ToBitmap()) { Name = "tbSearches", DisplayStyle = ToolStripItemDisplayStyle.Image };
			tbSearches.DropDownOpening += tbSearches_DropDownOpening;
			tsQuery = new ToolStrip(tbEdit, tbClear, tbSearches) { Name = "tsQuery", Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };

			cdaxQuery = new AxChemDrawCtl { Name = "cdaxQuery", Dock = DockStyle.Top, Height = 150, ViewOnly = true, BackColor = Color.White };

			rdoFullStructure = new RadioButton { Name = "rdoFullStructure", Text = "Full structure", Location = new Point(10, 18), AutoSize = true };
			rdoSubStructure = new RadioButton { Name = "rdoSubStructure", Text = "Substructure", Location = new Point(10, 40), AutoSize = true, Checked = true };
			grpType = new GroupBox { Name = "grpType", Text = "Search type", Dock = DockStyle.Fill };
			grpType.Controls.AddRange(new Control[] { rdoFullStructure, rdoSubStructure });
			lblSimPercent = new Label { Name = "lblSimPercent", Text = "Similarity (%)", Location = new Point(10, 22), AutoSize = true };
			nudSimilarity = new NumericUpDown { Name = "nudSimilarity", Minimum = 1, Maximum = 100, Value = 90, Location = new Point(120, 20), Width = 60 };
			grpSimilarity = new GroupBox { Name = "grpSimilarity", Text = "Similarity", Dock = DockStyle.Fill };
			grpSimilarity.Controls.AddRange(new Control[] { lblSimPercent, nudSimilarity });
			tpNormal = new TabPage("Normal") { Name = "tpNormal" };
			tpNormal.Controls.Add(grpType);
			tpSimilarity = new TabPage("Similarity") { Name = "tpSimilarity" };
			tpSimilarity.Controls.Add(grpSimilarity);
			tcSearch = new TabControl { Name = "tcSearch", Dock = DockStyle.Top, Height = 100 };
			tcSearch.TabPages.AddRange(new[] { tpNormal, tpSimilarity });

			rdoIncludeHits = new RadioButton { Name = "rdoIncludeHits", Text = "Include hits", Location = new Point(10, 18), AutoSize = true, Checked = true };
			rdoExcludeHits = new RadioButton { Name = "rdoExcludeHits", Text = "Exclude hits", Location = new Point(10, 40), AutoSize = true };
			grpFilter = new GroupBox { Name = "grpFilter", Text = "Filter", Dock = DockStyle.Top, Height = 68 };
			grpFilter.Controls.AddRange(new Control[] { rdoIncludeHits, rdoExcludeHits });

			cboSort = new ComboBox { Name = "cboSort", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(10, 20), Width = 170 };
			cboSort.Items.AddRange(new object[] { Resources.opt_Sort1, Resources.opt_Sort2, Resources.opt_Sort3 });
			cboSort.SelectedIndex = (int)SortType.NoSort;
			grpSortResult = new GroupBox { Name = "grpSortResult", Text = "Sort results", Dock = DockStyle.Top, Height = 52 };
			grpSortResult.Controls.Add(cboSort);

			chkRGroupAnalysis = new CheckBox { Name = "chkRGroupAnalysis", Text = "R-group analysis", Dock = DockStyle.Top, Height = 24 };
			btnSearch = new Button { Name = "btnSearch", Text = "Search", Dock = DockStyle.Top, Height = 26, Enabled = false };
			btnSearch.Click += btnSearch_Click;

			// Docked to the top in reverse order: the last added sits highest.
			Controls.AddRange(new Control[] { btnSearch, chkRGroupAnalysis, grpSortResult, grpFilter, tcSearch, cdaxQuery, tsQuery });
			Name = "SearchControl";
			Size = new Size(218, 560);
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion
	}
}
