/*
 * Draws a date column for a WinForms DataGrid where each cell shows its formatted DateTime value
 * with a button bitmap at the right edge, and raises CellButtonClicked when that button is
 * clicked. The owning code must route the grid's MouseDown and MouseUp events to HandleMouseDown
 * and HandleMouseUp. Mouse-down draws the pressed face and records the row in _pressedRow, which
 * Paint uses to keep that row pressed on repaint. Mouse-up clears the row, redraws the normal face
 * and fires the event. Edit narrows the text box so it never covers the button.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

// see http://www.codeproject.com/cs/database/ButtonColumns.asp?df=100&forumid=30211&exp=0&select=1327013 for the basic elements.
namespace SamRange
{
    public class DataGridTextButtonColumn : DataGridTextBoxColumn
    {
        /// <summary>
        /// Face drawn when the button is up; its width also sets the clickable strip at the right
        /// of each cell.
        /// </summary>
        private Bitmap _buttonFace;
        private Bitmap _buttonFacePressed;
        /// <summary>
        /// Index of this column in the grid, compared against hit-test results and used to look up
        /// the column's Format in Paint.
        /// </summary>
        private int _columnNum;
        /// <summary>
        /// Row whose button is held down, or -1 when none is.
        /// </summary>
        private int _pressedRow;

        public DataGridTextButtonColumn(int colNum)
        {
            _columnNum = colNum;
            this._pressedRow = -1;
            // Loads both faces from embedded resources. Any failure is swallowed, so a missing
            // resource leaves the bitmap null.
            try
            {
                System.IO.Stream st = this.GetType().Assembly.GetManifestResourceStream("SamRange.buttonface.bmp");
                _buttonFace = new Bitmap(st);
                st = this.GetType().Assembly.GetManifestResourceStream("SamRange.buttonfacepressed.bmp");
                _buttonFacePressed = new Bitmap(st);
            }
            catch
            {
            }
        }

        /// <summary>
        /// The text box gets the cell width minus the button width. Its height is the measured
        /// height of a sample date string, and it is centred vertically in the cell.
        /// </summary>
        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
        {
            // find the size of the "image" so we can center the edit control properly
            Graphics g = Graphics.FromHwnd(this.DataGridTableStyle.DataGrid.Handle);
            SizeF textSize = g.MeasureString("10/01/2008 12:00", DataGridTableStyle.DataGrid.Font);
            bounds.Y = bounds.Y + (int)((bounds.Height - textSize.Height) / 2);

            Rectangle newBounds = new Rectangle(bounds.X, bounds.Y, bounds.Width - _buttonFace.Width, (int)Math.Round(textSize.Height,0));
            base.Edit(source, rowNum, newBounds, readOnly, instantText, cellIsVisible);
            g.Dispose();
        }
        
        
        public void HandleMouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                DataGrid dg = DataGridTableStyle.DataGrid;
                DataGrid.HitTestInfo hti = dg.HitTest(new Point(e.X, e.Y));
                // Row must be at least 0, so header and empty-area hits are ignored.
                bool overButton = ((hti.Column == this._columnNum) && (hti.Row > -1));
                // The pressed row is cleared on every mouse-up, even one outside the button, so
                // Paint stops showing a pressed face.
                _pressedRow = -1;

                Rectangle r = new Rectangle(0,0,0,0);
                if (overButton)
                {
                    r = dg.GetCellBounds(hti.Row, hti.Column);
                    // Only clicks in the rightmost button-width strip count. With a cell right
                    // edge of 200 and a 16-pixel face, X must exceed 184.
                    overButton = e.X > (r.Right - this._buttonFace.Width);
                }
                if (overButton)
                {
                    if (e.Button == MouseButtons.Left)
                    {
                        Graphics g = Graphics.FromHwnd(dg.Handle);
                        // Centres the face vertically. The operands are ints, so for a 22-pixel
                        // cell and 16-pixel face the offset is 3.
                        float y = r.Y + ((r.Height - _buttonFace.Height) / 2);
                        g.DrawImage(_buttonFace, r.Right - _buttonFace.Width, y, _buttonFace.Width, _buttonFace.Height);
                        g.Dispose();

                        // The event fires only for a left-button release over the button, whether
                        // or not the press started there.
                        if (CellButtonClicked != null)
                        {
                            CellButtonClicked(this, new DataGridCellButtonClickEventArgs(hti.Row, hti.Column));
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Any failure is rethrown wrapped, with the original as the inner exception.
                throw new DataGridTextButtonColumnException("HandleMouseUp error", ex);
            }
        }

        public void HandleMouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                DataGrid dg = DataGridTableStyle.DataGrid;
                DataGrid.HitTestInfo hti = dg.HitTest(new Point(e.X, e.Y));

                bool overButton = ((hti.Column == this._columnNum) && (hti.Row > -1));
                Rectangle r = new Rectangle(0, 0, 0, 0);

                if (overButton)
                {
                    r = dg.GetCellBounds(hti.Row, hti.Column);
                    overButton = e.X > (r.Right - this._buttonFace.Width);
                }
                if (overButton)
                {
                    if (e.Button == MouseButtons.Left)
                    {
                        Graphics g = Graphics.FromHwnd(dg.Handle);
                        float y = r.Y + ((r.Height - _buttonFacePressed.Height) / 2);
                        g.DrawImage(_buttonFacePressed, r.Right - _buttonFacePressed.Width, y, _buttonFacePressed.Width, _buttonFacePressed.Height);
                        g.Dispose();
                        // Remembered so later repaints of this row keep the pressed face until
                        // mouse-up.
                        this._pressedRow = hti.Row;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new DataGridTextButtonColumnException("HandleMouseDown error", ex);
            }
        }
        
        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
        {
            try
            {
                DataGrid dg = DataGridTableStyle.DataGrid;

                // Clears the whole cell first, because the text and button are drawn directly
                // rather than by the base class.
                g.FillRectangle(backBrush, bounds);

                DateTime val = DateTime.MinValue;
                object value;
                try
                {
                    // The value must be a DateTime or DBNull, which is drawn as NullText. Any other
                    // type fails the cast and is wrapped below.
                    value = GetColumnValueAtRow(source, rowNum);
                    // A DBNull value leaves val at MinValue, but the text drawn for it is
                    // NullText.
                    if (!Convert.IsDBNull(value)) val = (DateTime)value;
                }
                catch (Exception ex)
                {
                    throw new DataGridTextButtonColumnException("Paint error, trying to convert value to DateTime", ex);
                }

                // get the format of the column
                DataGridTextButtonColumn dgCol = (DataGridTextButtonColumn)dg.TableStyles[0].GridColumnStyles[this._columnNum];
                string strFormat = "";
                if (dgCol != null)
                {
                    strFormat = dgCol.Format;
                }

                // The format string comes from this column's style in the grid's first table
                // style; an empty format gives the default DateTime text.
                string sval = Convert.IsDBNull(value) ? NullText : val.ToString(strFormat);
                SizeF textSize = g.MeasureString(sval, dg.Font);
                float textY = bounds.Y + ((bounds.Height - textSize.Height)/2);

                g.DrawString(sval, dg.Font, foreBrush, bounds.X, textY);
                // The button's top matches the text's top, not the cell's centre.
                Bitmap bm = _pressedRow == rowNum ? this._buttonFacePressed : this._buttonFace;
                g.DrawImage(bm, bounds.Right - bm.Width, (int)Math.Round(textY,0));
            }
            catch (DataGridTextButtonColumnException dgtbce)
            {
                throw dgtbce;
            }
            catch (Exception ex)
            {
                throw new DataGridTextButtonColumnException("Paint error", ex);
            }
        }
        
        
	    public event DataGridCellButtonClickEventHandler CellButtonClicked ;
    }

    /// <summary>
    /// Carries the grid row and column of the clicked button cell.
    /// </summary>
    public class DataGridCellButtonClickEventArgs : EventArgs
    {
        int _row;
        int _col;
        public DataGridCellButtonClickEventArgs(int row, int col)
        {
            _row = row;
            _col = col;
        }

        public int RowIndex { get { return this._row; } }
        public int ColIndex { get { return this._col; } }
    }
    /// <summary>
    /// Wraps errors raised by the button column, keeping the cause as the inner exception.
    /// </summary>
    public class DataGridTextButtonColumnException : ApplicationException
    {
        public DataGridTextButtonColumnException(string astrMessage) : base(astrMessage) { }
        public DataGridTextButtonColumnException(string astrMessage, Exception ainnerException) : base(astrMessage, ainnerException) { }
    }

}
