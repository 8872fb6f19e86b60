using System.Windows.Forms;

namespace LanveTec.EvneRex.DriverShared
{
	/// <summary>
	/// PopupPanel is a panel which is activated by the user and disappears automatically when it loses focus.
	/// </summary>
	public class PopupPanel : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Called when the panel is activated by the user.
		/// </summary>
		public virtual void OnShow()
		{
		}

		/// <summary>
		/// Called when the panel is deactivated by the user.
		/// </summary>
		public virtual void OnHide()
		{
		}	

	}
}
