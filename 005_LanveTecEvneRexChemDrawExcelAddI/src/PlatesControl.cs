/*
 * Draws a scrollable grid of square wells, numbered row by row from 1, and turns left clicks into
 * 1-based row and column events. Setting Rows or Columns rebuilds every well as enabled and green
 * and resets the scroll size. For this reason SetControlStateArray sets the dimensions first and
 * only then applies colors. In configure mode a click selects a well and cycles its color instead
 * of raising ButtonClicked. GetControlStateArray and SetControlStateArray convert the wells to and
 * from a byte grid: 0 green, 1 white, 2 orange, 255 disabled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
	internal class PlatesControl : ScrollableControl
	{
		#region Events:
		internal delegate void PlateButtonClickHandler(object sender, int row, int column);
		public event PlateButtonClickHandler ButtonClicked;
		#endregion

		#region Embedded Classes
		internal class PlateButton
		{
			public PlateButton()
			{
				_Enabled = true;
				_StatusColorBrush = Brushes.Green;
			}

			/// <summary>
			/// White goes to Orange, Orange to Green, and any other brush, including the default
			/// Green, goes to White.
			/// </summary>
			public void CycleStatusColor()
			{
				if (_StatusColorBrush == Brushes.White)
				{
					_StatusColorBrush = Brushes.Orange;
				}
				else if (_StatusColorBrush == Brushes.Orange)
				{
					_StatusColorBrush = Brushes.Green;
				}
				else
				{
					_StatusColorBrush = Brushes.White;
				}
			}

			public String _Text;
			public bool _Enabled;
			public Rectangle _Bounds;
			public bool _Selected;
			public Brush _StatusColorBrush;
		}
		#endregion

		#region Constants:
		/// <summary>
		/// Each cell takes 37 pixels along each axis (35 plus the 2-pixel margin). Layout, hit
		/// testing and scroll size all use this pitch.
		/// </summary>
		private const int BUTTON_WIDTH = 35;
		private const int BUTTON_HEIGHT = 35;
		private const int BUTTON_MARGIN = 2;
		#endregion

		#region Constructor
		public PlatesControl()
			: base()
		{
			InitializeComponent();
			SetStyle(
				ControlStyles.UserPaint | 
				ControlStyles.StandardClick | 
				ControlStyles.UserMouse | 
				ControlStyles.AllPaintingInWmPaint |
				ControlStyles.OptimizedDoubleBuffer,
				true);

			this.AutoScroll = true;
			_rows = 1;
			_columns = 1;
			// A 1 by 1 grid keeps _buttons non-null, so painting and clicks work before Rows or
			// Columns are set.
			this._buttons = new PlateButton[1, 1];
			CalculateButtonRects();
			_stringFormat = new StringFormat();
			// Far alignment on both axes puts each well number in the bottom-right corner of its
			// cell.
			_stringFormat.Alignment = StringAlignment.Far;
			_stringFormat.LineAlignment = StringAlignment.Far;
			_displayRectangle = new Rectangle();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.Font = new Font("OCR A Extended", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.ResumeLayout(false);
		}
		#endregion

		#region Methods:
		private void ResizeControl()
		{
			// For 12 columns and 8 rows the scrollable area is 444 by 296 pixels.
			int width = (_columns * (BUTTON_WIDTH + BUTTON_MARGIN));
			int height = (_rows * (BUTTON_HEIGHT + BUTTON_MARGIN));
            
			this.AutoScrollMinSize = new System.Drawing.Size(width, height);
			// Replacing the array discards every well's colors, enabled flag and selection mark.
			_buttons = new PlateButton[_rows, _columns];
			CalculateButtonRects();
			Invalidate();
		}

		private void CalculateButtonRects()
		{
			int buttonNumber = 0;
			PlateButton button = null;
			for (int i = 0; i < _rows; ++i)
			{
				int columnOffset = (i * _columns);
				for (int j = 0; j < _columns; ++j)
				{
					button = new PlateButton();
					button._Bounds.X = j * (BUTTON_WIDTH + BUTTON_MARGIN);
					button._Bounds.Y = i * (BUTTON_HEIGHT + BUTTON_MARGIN);
					button._Bounds.Width = BUTTON_WIDTH;
					button._Bounds.Height = BUTTON_HEIGHT;
					// Numbers run across each row. With 12 columns, row index 1 and column index 0
					// gets number 13.
					buttonNumber = columnOffset + (j + 1);
					button._Text = buttonNumber.ToString();
					_buttons[i, j] = button;
				}
			}
		}
        #endregion

		#region Event Handlers:

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Only the size is kept here; X and Y are set to the scroll offset at paint time. The
			// clip region is rebuilt at the new size and the old one is disposed.
			_displayRectangle.Width = this.Width;
			_displayRectangle.Height = this.Height;
			if (_displayRegion != null)
			{
				_displayRegion.Dispose();
			}
			_displayRegion = new Region(new Rectangle(0, 0, Width, Height));
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e); // raises Paint event

			if (this.DesignMode)
			{
				return;
			}

			// DisplayRectangle.X is negative when scrolled, so negating it gives the offset.
			// Scrolled 74 pixels right, _displayRectangle.X is 74, and the translate below shifts
			// drawing 74 pixels left.
			_displayRectangle.X = -1 * DisplayRectangle.X;
			_displayRectangle.Y = -1 * DisplayRectangle.Y;
			e.Graphics.Clip = _displayRegion;
			e.Graphics.TranslateTransform(-1 * _displayRectangle.X, -1 * _displayRectangle.Y);
			PlateButton button = null;
			for (int i = 0; i < _rows; ++i)
			{
				for (int j = 0; j < _columns; ++j)
				{
					button = _buttons[i, j];
					// Only wells that overlap the visible area are drawn. Disabled wells are
					// filled gray whatever their status color, and the selected well gets a darker
					// border.
					if (_displayRectangle.IntersectsWith(button._Bounds))
					{
						e.Graphics.FillRectangle((button._Enabled) ? button._StatusColorBrush : Brushes.Gray, button._Bounds);
						e.Graphics.DrawRectangle((button._Selected) ? Pens.Gray : Pens.LightGray, button._Bounds);
						e.Graphics.DrawString(button._Text,
							this.Font, Brushes.Black,
							button._Bounds,
							_stringFormat);
					}
				}
			}
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			int column = 0;
			int row = 0;

			base.OnMouseClick(e); // Raises the Click event.
			if (e.Button == MouseButtons.Left)
			{
				// Ceiling gives 1-based indices, e.g. x = 40 gives ceil(40/37) = 2, column 2. A
				// click in the margin maps to the next cell, and a click at exactly 0 is raised
				// to 1.
				column = Math.Max(1, (int)Math.Ceiling((e.X + _displayRectangle.X) / ((double)(BUTTON_WIDTH + BUTTON_MARGIN))));
				row = Math.Max(1, (int)Math.Ceiling((e.Y + _displayRectangle.Y) / ((double)(BUTTON_HEIGHT + BUTTON_MARGIN))));
				// Clicks past the last row or column, and clicks on disabled wells, are ignored.
				// The bounds test comes first, so the array is indexed only inside its range.
				if (((column <= _columns) && (row <= _rows)) && (_buttons[row - 1, column - 1]._Enabled == true))
				{
					if (_configureMode)
					{
						if (_selectedButton != null)
						{
							_selectedButton._Selected = false;
						}
						_selectedButton = _buttons[row - 1, column - 1];
						_selectedButton._Selected = true;
						_selectedButton.CycleStatusColor();
						Invalidate();
					}
					else
					{
						if (ButtonClicked != null)
						{
							ButtonClicked(this, row, column);
						}
					}
				}
			}
		}
		#endregion

		#region Methods
		public void EnsureVisible(int buttonNumber)
		{
			// Numbers above Rows times Columns leave the control unchanged.
			if (buttonNumber <= (_rows * _columns))
			{
				// This converts a 1-based number to zero-based indices. With 12 columns, number 24
				// gives row ceil(24/12) - 1 = 1 and column 24 % 12 - 1 = -1, which wraps to 11.
				int row = (int)Math.Ceiling((double)buttonNumber / (double)(_columns)) - 1;
				int column = (buttonNumber % _columns) - 1;
				if (-1 == column)
					column = _columns - 1;

				if (_selectedButton != null)
				{
					_selectedButton._Selected = false;
				}
				_selectedButton = _buttons[row, column];
				_selectedButton._Selected = true;

				if (!_displayRectangle.Contains(_selectedButton._Bounds))
				{
					// The horizontal scroll moves left by the gap when the well starts left of the
					// view. Otherwise it moves right by how far the well's right edge overhangs.
					if (_selectedButton._Bounds.X < _displayRectangle.X)
					{
						HorizontalScroll.Value -= (_displayRectangle.X - _selectedButton._Bounds.X);
					}
					else
					{
						HorizontalScroll.Value += (_selectedButton._Bounds.Right - _displayRectangle.Right);
					}
					// The vertical position is moved only when the well lies above or below the
					// visible area.
					if (_selectedButton._Bounds.Y < _displayRectangle.Y)
					{
						VerticalScroll.Value -= (_displayRectangle.Y - _selectedButton._Bounds.Y);
					}
					else if (_selectedButton._Bounds.Bottom > _displayRectangle.Bottom)
					{
						VerticalScroll.Value += (_selectedButton._Bounds.Bottom - _displayRectangle.Bottom);
					}
					// Refresh repaints at once using the new scroll offset. The final Invalidate
					// redraws the selection highlight in either case.
					Refresh();
				}
				Invalidate();
			} 
		}

		/// <summary>
		/// Returns a new rows by columns array. Disabled wells give 255, green 0, white 1 and any
		/// other color 2, matching the decoding in SetControlStateArray.
		/// </summary>
		public byte [,] GetControlStateArray()
		{
			//Must be zero-based, i.e. zero row and zero column references the first element of the array
			byte [,] stateArray = new byte[_rows, _columns];
			for (int i = 0; i < _rows; ++i)
			{
				for (int j = 0; j < _columns; ++j)
				{
					// A disabled well maps to 255; of the others, anything other than Green or
					// White maps to 2.
					if (!_buttons[i, j]._Enabled)
						stateArray[i, j] = 255;
					else if (_buttons[i, j]._StatusColorBrush == Brushes.Green)
						stateArray[i, j] = 0;
					else if (_buttons[i, j]._StatusColorBrush == Brushes.White)
						stateArray[i, j] = 1;
					else
						stateArray[i, j] = 2;
				}
			}
			return stateArray;
		}

		/// <summary>
		/// Applies the colors encoded in a byte array to the control.
		/// </summary>
		/// <param name="stateArray">Two dimensional byte array with the encoded colors</param>
		public void SetControlStateArray(byte [,] stateArray)
		{
			if (stateArray.Rank == 2)
			{
				int rows = stateArray.GetLength(0);
				int columns = stateArray.GetLength(1);
				// Setting Rows and then Columns rebuilds the grid twice, so every well starts
				// enabled and green before the stored values are applied.
				Rows = rows;
				Columns = columns;
				for(int i = 0; i < rows; ++i)
				{
					for (int j = 0; j < columns; ++j)
					{
						// Values other than 0, 1, 2 and 255 leave the well enabled and green.
						switch (stateArray[i, j])
						{
							case 0:
								_buttons[i, j]._StatusColorBrush = Brushes.Green;
								break;
							case 1:
								_buttons[i, j]._StatusColorBrush = Brushes.White;
								break;
							case 2:
								_buttons[i, j]._StatusColorBrush = Brushes.Orange;
								break;
							case 255:
								// The well keeps its green brush, but GetControlStateArray tests
								// Enabled first, so it still reads back as 255.
								_buttons[i, j]._Enabled = false;
								break;
						}
					}
				}

				Invalidate();
			}
		}
		#endregion

		#region Properties:
		[System.ComponentModel.Browsable(true)]
        public int Rows	
		{
			get
			{
				return _rows;
			}
			set
			{
				// Any assignment, even of the current value, rebuilds every well and discards
				// colors, enabled flags and selection.
				_rows = value;
				ResizeControl();
			}
		}

		[System.ComponentModel.Browsable(true)]
		public int Columns 
		{
			get
			{
				return _columns;
			}
			set
			{
				_columns = value;
				ResizeControl();
			}
		}

		[System.ComponentModel.Browsable(false)]
		public bool ConfigureMode
		{
			get
			{
				return _configureMode;
			}
			set
			{
				// This changes only how later clicks are handled; nothing is repainted.
				_configureMode = value;
			}
		}
		#endregion

		#region Fields:
		private int _rows;
		private int _columns;
		private bool _configureMode;
		private Region _displayRegion;
		/// <summary>
		/// The visible area in content coordinates. Its size comes from OnResize and its position
		/// from the scroll offset at each paint. Click mapping and EnsureVisible read it.
		/// </summary>
		private Rectangle _displayRectangle;
		private StringFormat _stringFormat;
		private PlateButton _selectedButton;
		private PlateButton[,] _buttons;
		#endregion
	}
}
