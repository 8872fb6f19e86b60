// STAND-IN for Office's command bars (menus, toolbars and context menus), not the real ones: an
// in-memory list of bars holding controls and popups. A new set holds the two built-in bars the
// add-in looks for: "Worksheet Menu Bar" (File > New, control id 18) and the "Cell" context menu.
// Execute() on a button raises its Click, as a user's click would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using stdole;

namespace Microsoft.Office.Core
{
	public class CommandBarsClass : CommandBars
	{
		public readonly List<CommandBarClass> Bars = new List<CommandBarClass>();

		public CommandBarsClass()
		{
			CommandBarClass menuBar = (CommandBarClass)Add("Worksheet Menu Bar");
			CommandBarPopup file = (CommandBarPopup)menuBar.Controls.Add(MsoControlType.msoControlPopup, 30002);
			file.Caption = "&File";
			file.Controls.Add(MsoControlType.msoControlButton, 18).Caption = "&New...";
			Add("Cell");
		}

		internal static bool IsMissing(object value)
		{
			return value == null || value is Missing;
		}

		public CommandBar this[object Index]
		{
			get
			{
				if (Index is int)
					return Bars[(int)Index - 1];
				CommandBarClass bar = Bars.Find(b => string.Equals(b.Name, (string)Index, StringComparison.OrdinalIgnoreCase));
				if (bar == null)
					throw new ArgumentException("No command bar named " + Index);
				return bar;
			}
		}

		public CommandBar Add([Optional] object Name, [Optional] object Position, [Optional] object MenuBar, [Optional] object Temporary)
		{
			CommandBarClass bar = new CommandBarClass(this, IsMissing(Name) ? "Custom " + (Bars.Count + 1) : (string)Name);
			Bars.Add(bar);
			return bar;
		}

		public IEnumerator GetEnumerator()
		{
			return Bars.ToArray().GetEnumerator();
		}
	}

	public class CommandBarClass : CommandBar
	{
		private readonly CommandBarsClass _owner;
		private readonly CommandBarControlsClass _controls = new CommandBarControlsClass();

		public CommandBarClass(CommandBarsClass owner, string name)
		{
			_owner = owner;
			Name = name;
		}

		public string Name { get; set; }
		public bool Visible { get; set; }
		public CommandBarControls Controls { get { return _controls; } }

		public void Delete()
		{
			_owner.Bars.Remove(this);
		}

		/// <summary> The first control matching every given criterion, searched in popups too when Recursive is true; null if none. </summary>
		public CommandBarControl FindControl([Optional] object Type, [Optional] object Id, [Optional] object Tag, [Optional] object Visible, [Optional] object Recursive)
		{
			bool recursive = !CommandBarsClass.IsMissing(Recursive) && Convert.ToBoolean(Recursive);
			bool visibleOnly = !CommandBarsClass.IsMissing(Visible) && Convert.ToBoolean(Visible);
			return Find(_controls, c =>
				(CommandBarsClass.IsMissing(Type) || (int)c.Type == Convert.ToInt32(Type))
				&& (CommandBarsClass.IsMissing(Id) || c.Id == Convert.ToInt32(Id))
				&& (CommandBarsClass.IsMissing(Tag) || c.Tag == (string)Tag)
				&& (!visibleOnly || c.Visible), recursive);
		}

		private static CommandBarControlClass Find(CommandBarControlsClass controls, Predicate<CommandBarControlClass> match, bool recursive)
		{
			foreach (CommandBarControlClass control in controls.Items)
			{
				if (match(control))
					return control;
				CommandBarPopupClass popup = control as CommandBarPopupClass;
				CommandBarControlClass found = (recursive && popup != null) ? Find((CommandBarControlsClass)popup.Controls, match, true) : null;
				if (found != null)
					return found;
			}
			return null;
		}
	}

	public class CommandBarControlsClass : CommandBarControls
	{
		public readonly List<CommandBarControlClass> Items = new List<CommandBarControlClass>();

		public int Count { get { return Items.Count; } }

		/// <summary> Adds a popup (msoControlPopup) or a button (any other type), before the 1-based position Before or at the end. </summary>
		public CommandBarControl Add([Optional] object Type, [Optional] object Id, [Optional] object Parameter, [Optional] object Before, [Optional] object Temporary)
		{
			MsoControlType type = CommandBarsClass.IsMissing(Type) ? MsoControlType.msoControlButton : (MsoControlType)Convert.ToInt32(Type);
			CommandBarControlClass control = type == MsoControlType.msoControlPopup ? (CommandBarControlClass)new CommandBarPopupClass() : new CommandBarButtonClass();
			control.Type = type;
			control.Id = CommandBarsClass.IsMissing(Id) ? 1 : Convert.ToInt32(Id);
			control.Parent = this;
			if (CommandBarsClass.IsMissing(Before))
				Items.Add(control);
			else
				Items.Insert(Convert.ToInt32(Before) - 1, control);
			return control;
		}

		public IEnumerator GetEnumerator()
		{
			return Items.ToArray().GetEnumerator();
		}
	}

	public abstract class CommandBarControlClass : CommandBarControl
	{
		public MsoControlType Type { get; set; }
		public int Id { get; set; }
		public CommandBarControlsClass Parent { get; set; }
		public bool BeginGroup { get; set; }
		public string Caption { get; set; }
		public bool Enabled { get; set; } = true;
		public string Tag { get; set; }
		public string TooltipText { get; set; }
		public bool Visible { get; set; } = true;

		public void Delete([Optional] object Temporary)
		{
			Parent.Items.Remove(this);
		}

		/// <summary> Does what a click on the control does. </summary>
		public virtual void Execute()
		{
		}
	}

	public class CommandBarPopupClass : CommandBarControlClass, CommandBarPopup
	{
		private readonly CommandBarControlsClass _controls = new CommandBarControlsClass();

		public CommandBarControls Controls { get { return _controls; } }
	}

	public class CommandBarButtonClass : CommandBarControlClass, CommandBarButton
	{
		public IPictureDisp Mask { get; set; }
		public IPictureDisp Picture { get; set; }
		public MsoButtonStyle Style { get; set; }
		public event _CommandBarButtonEvents_ClickEventHandler Click;

		/// <summary> Raises Click when the button is enabled. </summary>
		public override void Execute()
		{
			bool cancelDefault = false;
			if (Enabled && Click != null)
				Click(this, ref cancelDefault);
		}
	}
}
