using System;
using System.Windows.Forms;
using System.Drawing;

namespace SamRange
{
    /// <summary>
    /// Text column that draws a per-row icon to the left of the cell text. The icon index comes
    /// from the delegate, and the cells cannot be edited because Edit does nothing.
    /// </summary>
    public class DataGridIconTextColumn : DataGridTextBoxColumn
    {
        private System.Windows.Forms.ImageList _icons;
        private delegateGetIconIndexForRow _getIconIndex;

        /// <summary>
        /// get the width of the icon
        /// </summary>
        public int IconWidth
        {
            get
            {
                // An empty image list gives a width of 0 rather than an index failure.
                if (_icons.Images.Count <= 0) return 0;
                return _icons.Images[0].Width;
            }
        }
        public DataGridIconTextColumn(ImageList Icons, delegateGetIconIndexForRow getIconIndex)
        {
            _icons = Icons;
            _getIconIndex = getIconIndex;
        }

        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
        {
            // nothing
        }
        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
        {
            try
            {
                int icIndex = _getIconIndex(rowNum);
                // we don't want to allow for negative index, since we don't know which one
                // it might refer to
                if (icIndex < 0) icIndex = 0;
                // An index past the end of the list throws here, and the catch below leaves the
                // cell unpainted.
                Image theImage = _icons.Images[icIndex];
                g.FillRectangle(backBrush, bounds); // make the image backcolor be the same as the cell

                // now put the text in the right place
                SizeF textSize = g.MeasureString("SITNAME", DataGridTableStyle.DataGrid.Font);
                // The icon's top lines up with the vertically centred text line.
                bounds.Y = bounds.Y + (int)((bounds.Height - textSize.Height) / 2);
                Rectangle iconLocation = new Rectangle(bounds.X + 2, bounds.Y, theImage.Size.Width, theImage.Size.Height);
                g.DrawImage(theImage, iconLocation);
                // This leaves a 2px margin before the icon and a 2px gap after it. With a 16px
                // icon, the text starts at X+20 and is 20px narrower.
                bounds.X = bounds.X + iconLocation.Width + 4;
                bounds.Width = bounds.Width - (iconLocation.Width + 4);

                base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);

            }
            catch (Exception) {}
        }
    }
}
