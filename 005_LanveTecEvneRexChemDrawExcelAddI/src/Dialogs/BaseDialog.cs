using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs
{
	/// <summary>
	/// The base of the add-in's dialogs: OK, Cancel and Help buttons (the dialogs place them), the
	/// texts from the resources when the dialog loads, and help by the dialog's topic id.
	/// </summary>
	internal class BaseDialog : Form, HelpProvider.IHelpTarget, LocalizationProvider.ILocalizeTarget
	{
		protected Button BaseOKButton;
		protected Button BaseCancelButton;
		protected Button BaseHelp;

		public BaseDialog()
		{
			BaseOKButton = new Button { Name = "BaseOKButton", Text = "OK", DialogResult = DialogResult.OK, Size = new Size(75, 23), UseVisualStyleBackColor = true };
			BaseCancelButton = new Button { Name = "BaseCancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel, Size = new Size(75, 23), UseVisualStyleBackColor = true };
			BaseHelp = new Button { Name = "BaseHelp", Text = "Help", Size = new Size(75, 23), UseVisualStyleBackColor = true };
			BaseHelp.Click += (sender, e) => HelpProvider.ShowHelp(this);
			Controls.AddRange(new Control[] { BaseOKButton, BaseCancelButton, BaseHelp });
			AcceptButton = BaseOKButton;
			CancelButton = BaseCancelButton;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			FormClosed += BaseDialog_FormClosed;
		}

		/// <summary>
		/// The help topic that depends on the dialog's state; null uses the topic id in Tag.
		/// </summary>
		public virtual string GetConditionalTopicId()
		{
			return null;
		}

		/// <summary>
		/// Localizes the texts of ctl that its name does not reach.
		/// </summary>
		public virtual void LocalizeSpecial(Control ctl)
		{
		}

		/// <summary>
		/// Runs when the dialog has closed; a dialog overrides it for its own clean-up.
		/// </summary>
		protected virtual void BaseDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
		}

		protected override void OnLoad(EventArgs e)
		{
			// A title the dialog has already filled in (its format's placeholder replaced) is kept.
			string title = Text;
			LocalizationProvider.LocalizeControls(this, Controls);
			if (!title.Contains("{0}") && Text.Contains("{0}"))
				Text = title;
			base.OnLoad(e);
		}
	}
}
