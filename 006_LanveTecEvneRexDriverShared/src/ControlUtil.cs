/*
 * Selects the first tab of a TabControl whose page text equals the key exactly; returns false and
 * leaves the selection alone when none matches.
 */
using System.Windows.Forms;

namespace LanveTec.EvneRex.DriverShared
{
	public class ControlUtil
	{
        public static bool SelectTab(TabControl tc, string key)
        {
            for (int i = 0; i < tc.TabCount; i++)
            {
                if (tc.TabPages[i].Text == key)
                {
                    tc.SelectedIndex = i;
                    return true;
                }
            }
            return false;
        }
	}
}
