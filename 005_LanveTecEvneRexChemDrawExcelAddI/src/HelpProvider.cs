using System.Windows.Forms;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
	/// <summary>
	/// Opens the help topic of a dialog or pane. A topic id is "GENERAL:n" (the add-in's help
	/// file) or "COMBI:n" (the combinatorial chemistry help file): the target's conditional topic
	/// when it gives one, otherwise the id in the control's Tag.
	/// </summary>
	internal static class HelpProvider
	{
		/// <summary>
		/// A control whose help topic depends on its state.
		/// </summary>
		public interface IHelpTarget
		{
			string GetConditionalTopicId();
		}

		public static void ShowHelp(Control control)
		{
			IHelpTarget target = control as IHelpTarget;
			string topicId = target == null ? null : target.GetConditionalTopicId();
			if (string.IsNullOrEmpty(topicId))
				topicId = control.Tag as string;

			string helpFile = ClassFactory.CommandHandler.HelpFileName;
			string keyword = null;
			if (!string.IsNullOrEmpty(topicId))
			{
				string[] parts = topicId.Split(':');
				if (parts[0] == "COMBI")
					helpFile = ClassFactory.CommandHandler.CombiHelpFileName;
				keyword = parts[parts.Length - 1];
			}
			ClassFactory.CommandHandler.ShowHelpInternal(control, helpFile, keyword);
		}
	}
}
