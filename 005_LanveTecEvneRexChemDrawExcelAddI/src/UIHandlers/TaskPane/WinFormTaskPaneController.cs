/*
 * Shows the add-in's panes as tabs of one floating window instead of docked task panes. ShowPane
 * creates the form and all its tabs on first use, and places the form near Excel's lower right
 * corner on its first showing. It shows the form owned by Excel's window and then selects the tab
 * for the requested pane. Available only reports whether that form exists yet. Dispose releases
 * the base controller first and then the form.
 */
using LanveTec.EvneRex.ChemDrawExcelAddIn.Controls;

using Microsoft.Office.Interop.Excel;
using System.Drawing;
using System.Windows.Forms;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.UIHandlers.TaskPane
{
    class WinFormTaskPaneController : TaskPaneController
    {


        /// <summary>
        /// Stays null until the first ShowPane, so Available and Dispose both check it.
        /// </summary>
        private frmFloating FloatingForm { get; set; }

        /// <summary>
        /// The pane argument is ignored: all tabs live on the same form, so any pane counts once
        /// the form exists.
        /// </summary>
        public override bool Available(Panes pane)
        {
            return FloatingForm == null ? false : true;
        }



        /// <summary>
        /// Ignores its argument and builds every tab at once. Tab keys added here are the ones
        /// ShowPane selects by name.
        /// </summary>
        protected override void CreatePane(Panes pane)
        {
            FloatingForm.MainTab.TabPages.Add("tpFunctions", Resources.Ctl_tpFunctions);
            Function = new FunctionControl();
            FloatingForm.MainTab.TabPages["tpFunctions"].Controls.Add(Function);
            Function.Dock = DockStyle.Fill;
            FloatingForm.MainTab.TabPages.Add("tpSearch", Resources.Ctl_tpSearch);
            Search = new SearchControl();
            FloatingForm.MainTab.TabPages["tpSearch"].Controls.Add(Search);
            Search.Dock = DockStyle.Fill;
			// The CombiChem tab exists only when this flag is set; ShowPane checks for its key
			// before selecting it.
			if (ClassFactory.CombiInstalled)
			{
				FloatingForm.MainTab.TabPages.Add("tpCombiChem", Resources.Ctl_tpReaction);
				CombiChem = new CombiChemControl();
				FloatingForm.MainTab.TabPages["tpCombiChem"].Controls.Add(CombiChem);
				CombiChem.Dock = DockStyle.Fill;
			}
        }

        public override void ShowPane(Panes pane)
        {

            if (FloatingForm == null)
            {
                FloatingForm = new frmFloating();
                CreatePane(Panes.Functions);
            }



            // Placement runs only on the form's first showing, so a position the user later sets
            // is kept.
            if (FloatingForm.ShowingFirstTime)
            {
                Point FloatLocation = new Point();

                // Excel sizes are in points; with no active window the application's usable height
                // is used.
                int height = ClassFactory.ThisApplication.ActiveWindow == null ? ClassFactory.ThisApplication.UsableHeight : ClassFactory.ThisApplication.ActiveWindow.Height;
                // Enforces a minimum of 450 points: a 300-point window still gives 450, which at
                // 1.333 pixels per point makes a 600-pixel form.
                if (height < 450)
                    height = 450;
                FloatingForm.Height = (int)(height * ClassFactory.CommandHandler._PixelsPerPoint);
                // Aligns the form's right edge 12 pixels inside Excel's right edge, converted from
                // points to pixels.
                FloatLocation.X = (int)((ClassFactory.ThisApplication.Left + ClassFactory.ThisApplication.Width) * ClassFactory.CommandHandler._PixelsPerPoint) - FloatingForm.Width - 12;
                FloatLocation.Y = (int)((ClassFactory.ThisApplication.Top + ClassFactory.ThisApplication.Height) * ClassFactory.CommandHandler._PixelsPerPoint) - FloatingForm.Height - 12;
                // Keeps the top from rising above Excel's top. For example, with top 0, height 400
                // points and 1.333 pixels per point, the bottom is 533 and Y would be 533 - 600 -
                // 12 = -79, so it is clamped to 0.
                if (FloatLocation.Y <= ClassFactory.ThisApplication.Top * ClassFactory.CommandHandler._PixelsPerPoint)
                    FloatLocation.Y = (int)(ClassFactory.ThisApplication.Top * ClassFactory.CommandHandler._PixelsPerPoint);
                FloatingForm.Location = FloatLocation;
            }

            // Passing Excel's window handle makes Excel the form's owner; an already visible form
            // is not shown again.
            if (!FloatingForm.Visible)
                FloatingForm.Show(ClassFactory.Win32hWnd);


            switch (pane)
            {
                case Panes.Functions:
                    FloatingForm.MainTab.SelectTab("tpFunctions");
                    break;

                case Panes.Search:
                    FloatingForm.MainTab.SelectTab("tpSearch");
                    break;

                // Without CombiChem there is no such tab, and the request leaves the current tab
                // selected.
                case Panes.CombiChem:
                    if (FloatingForm.MainTab.TabPages.ContainsKey("tpCombiChem"))
                        FloatingForm.MainTab.SelectTab("tpCombiChem");
                    break;
            }
        }



        public override void Dispose()
        {
            base.Dispose();
            // The form may never have been created if no pane was ever shown.
            if (FloatingForm != null) 
            {
                FloatingForm.Dispose(); 
            }
        }
    }
}
