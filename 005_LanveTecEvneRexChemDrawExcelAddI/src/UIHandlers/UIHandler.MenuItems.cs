using System;
using Microsoft.Office.Core;
using LanveTec.EvneRex.ChemDrawExcelAddIn.CommandHandlers;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.UIHandlers
{
	partial class UIHandler
	{
		/// <summary>
		/// Adds a temporary button for the command to controls. Its Tag is tagPrefix (five
		/// characters) plus the command name, which GenericEventHandler runs on a click; the button
		/// is kept in Items under the command.
		/// </summary>
		protected CommandBarControl AddMenuItem(CommandBarControls controls, Commands command, string caption, bool showBitmap, bool beginGroup, string tagPrefix)
		{
			CommandBarButton button = (CommandBarButton)controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
			button.Caption = caption;
			button.Tag = tagPrefix + command;
			button.BeginGroup = beginGroup;
			if (showBitmap)
				SetPictureWithMask(button, command);
			button.Click += GenericEventHandler;
			_dictItems[command] = button;
			return button;
		}
	}
}
