using System.Windows.Forms;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
	/// <summary>
	/// Gives controls their texts from the resources: a control (or list view column) named N gets
	/// the string "Ctl_N" when the resources have one, and keeps its own text otherwise.
	/// </summary>
	internal static class LocalizationProvider
	{
		/// <summary>
		/// A form or pane with texts the control names do not reach (it localizes those itself).
		/// </summary>
		public interface ILocalizeTarget
		{
			void LocalizeSpecial(Control ctl);
		}

		public static string GetLocalizedString(string name, string defaultText)
		{
			return Resources.ResourceManager.GetString("Ctl_" + name, Resources.Culture) ?? defaultText;
		}

		/// <summary>
		/// Localizes parent (when controls are its own) and every control below it; the parent, if
		/// it is an ILocalizeTarget, is handed each control for its own texts.
		/// </summary>
		public static void LocalizeControls(Control parent, Control.ControlCollection controls)
		{
			if (controls == parent.Controls)
				Localize(parent);

			ILocalizeTarget target = parent as ILocalizeTarget;
			foreach (Control ctl in controls)
			{
				Localize(ctl);
				ListView listView = ctl as ListView;
				if (listView != null)
				{
					foreach (ColumnHeader column in listView.Columns)
					{
						column.Text = GetLocalizedString(column.Name, column.Text);
					}
				}
				if (target != null)
					target.LocalizeSpecial(ctl);
				LocalizeControls(parent, ctl.Controls);
			}
		}

		/// <summary>
		/// Sets the control's text only where the resources have one, so other texts (bound or
		/// typed) are not written again.
		/// </summary>
		private static void Localize(Control ctl)
		{
			string text = GetLocalizedString(ctl.Name, null);
			if (text != null)
				ctl.Text = text;
		}
	}
}
