// STAND-IN for Office's custom task panes, ribbon UI and COM add-in objects, not the real ones.
// The task pane factory creates a pane's content from its ProgId the way COM would, by finding the
// loaded class that carries that [ProgId]; a visible pane shows its content in a window of its own
// titled with the pane's title, as Excel shows a docked pane, and hiding it hides that window.
// The ribbon UI counts and reports Invalidate calls so a host knows to query the states again.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Microsoft.Office.Core
{
	public class CTPFactoryClass : ICTPFactory
	{
		public readonly List<CustomTaskPaneClass> Panes = new List<CustomTaskPaneClass>();

		/// <summary> Creates the class registered under the ProgId CTPAxID as the content of a new, hidden pane. </summary>
		public CustomTaskPane CreateCTP(string CTPAxID, string CTPTitle, [Optional] object CTPParentWindow)
		{
			Type type = FindProgId(CTPAxID);
			if (type == null)
				throw new COMException("Class not registered: " + CTPAxID, unchecked((int)0x80040154));
			CustomTaskPaneClass pane = new CustomTaskPaneClass(this, CTPTitle, Activator.CreateInstance(type));
			Panes.Add(pane);
			return pane;
		}

		private static Type FindProgId(string progId)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type type in types)
				{
					ProgIdAttribute attribute = type == null ? null : (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute), false);
					if (attribute != null && string.Equals(attribute.Value, progId, StringComparison.OrdinalIgnoreCase))
						return type;
				}
			}
			return null;
		}
	}

	public class CustomTaskPaneClass : CustomTaskPane
	{
		private readonly CTPFactoryClass _factory;

		public CustomTaskPaneClass(CTPFactoryClass factory, string title, object content)
		{
			_factory = factory;
			Title = title;
			ContentControl = content;
		}

		public string Title { get; private set; }
		public object ContentControl { get; private set; }
		public MsoCTPDockPosition DockPosition { get; set; }
		public int Height { get; set; }
		public int Width { get; set; }
		/// <summary> The window that shows the pane while it is visible. </summary>
		public Form Window { get; private set; }

		public bool Visible
		{
			get { return Window != null && Window.Visible; }
			set
			{
				if (value && Window == null && ContentControl is Control)
				{
					Window = new Form { Text = Title, ClientSize = new Size(Width > 0 ? Width : 300, Height > 0 ? Height : 600), ShowInTaskbar = false };
					Control content = (Control)ContentControl;
					content.Dock = DockStyle.Fill;
					Window.Controls.Add(content);
					// Closing the window hides the pane, as the pane's close button does in Excel.
					Window.FormClosing += (sender, e) =>
					{
						if (e.CloseReason == CloseReason.UserClosing)
						{
							e.Cancel = true;
							Window.Hide();
						}
					};
				}
				if (Window != null)
					Window.Visible = value;
			}
		}

		public void Delete()
		{
			Visible = false;
			_factory.Panes.Remove(this);
			if (Window != null)
			{
				Window.Controls.Clear();
				Window.Dispose();
				Window = null;
			}
		}
	}

	public class RibbonUIClass : IRibbonUI
	{
		public int InvalidateCount { get; private set; }
		public event EventHandler Invalidated;

		public void Invalidate()
		{
			InvalidateCount++;
			if (Invalidated != null)
				Invalidated(this, EventArgs.Empty);
		}
	}

	public class RibbonControlClass : IRibbonControl
	{
		public RibbonControlClass(string id)
		{
			Id = id;
		}

		public string Id { get; private set; }
	}

	public class COMAddInClass : COMAddIn
	{
		public object Object { get; set; }
	}
}
