using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanveTec
{
    /// <summary>
    /// A button that holds a colour, shows it as its face, and lets the user pick another one
    /// with the colour dialog when clicked.
    /// </summary>
    public class ColorButton : Button
    {
        private Color color = Color.Red;

        public ColorButton()
        {
            BackColor = color;
        }

        public Color Color
        {
            get { return color; }
            set
            {
                color = value;
                BackColor = value;
            }
        }

        protected override void OnClick(EventArgs e)
        {
            using (ColorDialog dialog = new ColorDialog())
            {
                dialog.Color = color;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    Color = dialog.Color;
                }
            }
            base.OnClick(e);
        }
    }
}
