using System.Drawing;
using System.Windows.Forms;

namespace VideoGrabber
{
    /// <summary>
    /// The header cell of a check-box column, drawn with a check box of its own. Clicking the
    /// header ticks or clears that box, sets every row's check box of the column to match and
    /// raises CheckedChanged.
    /// </summary>
    public class DataGridViewHeaderCheckBoxCell : DataGridViewColumnHeaderCell
    {
        public delegate void delCheckedChanged(object sender);

        public event delCheckedChanged CheckedChanged;

        private const int nCheckBoxSize = 13;
        private bool bChecked = false;
        private DataGridView oGrid = null;

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates dataGridViewElementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);

            Rectangle oBox = new Rectangle(cellBounds.X + (cellBounds.Width - nCheckBoxSize) / 2, cellBounds.Y + (cellBounds.Height - nCheckBoxSize) / 2, nCheckBoxSize, nCheckBoxSize);
            ControlPaint.DrawCheckBox(graphics, oBox, this.bChecked ? ButtonState.Checked | ButtonState.Flat : ButtonState.Normal | ButtonState.Flat);
        }

        protected override void OnDataGridViewChanged()
        {
            base.OnDataGridViewChanged();
            // Header clicks are taken from the grid's ColumnHeaderMouseClick, which both .NET and
            // Mono raise (Mono does not hand header clicks to the header cell itself).
            if (this.oGrid != null)
            {
                this.oGrid.ColumnHeaderMouseClick -= this.oGrid_ColumnHeaderMouseClick;
            }
            this.oGrid = this.DataGridView;
            if (this.oGrid != null)
            {
                this.oGrid.ColumnHeaderMouseClick += this.oGrid_ColumnHeaderMouseClick;
            }
        }

        private void oGrid_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.ColumnIndex == this.ColumnIndex && e.Button == MouseButtons.Left)
            {
                this.bChecked = !this.bChecked;
                foreach (DataGridViewRow oRow in this.oGrid.Rows)
                {
                    DataGridViewCheckBoxCell oCell = oRow.Cells[e.ColumnIndex] as DataGridViewCheckBoxCell;
                    if (oCell != null)
                    {
                        // Value and EditingCellFormattedValue are both set, so that
                        // EditedFormattedValue, which the form reads, shows the new state at once
                        // (also for a cell being edited).
                        oCell.Value = this.bChecked;
                        oCell.EditingCellFormattedValue = this.bChecked;
                    }
                }
                this.oGrid.Invalidate();
                if (this.CheckedChanged != null)
                {
                    this.CheckedChanged(this);
                }
            }
        }
    }
}
