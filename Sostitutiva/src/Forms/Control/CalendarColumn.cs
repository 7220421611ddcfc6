/*
 * Shows and edits dates in a DataGridView column through a date picker. The column takes a
 * CalendarCell as its template, and that cell names CalendarEditingControl as the editor type the
 * grid hosts while a cell is edited. When editing starts, the cell loads its DateTime value into
 * the picker. Each change in the picker marks the grid's current cell dirty. The value goes back
 * to the grid as short-date text, which the grid parses into the cell's DateTime value type.
 */
using System;
using System.Windows.Forms;

namespace Sostitutiva.Forms.Control
{
    /// <summary>
    /// A DataGridView column of dates, edited with a date picker.
    /// </summary>
    public class CalendarColumn : DataGridViewColumn
    {
        /// <summary>
        /// Passing the cell to the base makes it the column's CellTemplate, so every cell of the
        /// column is a CalendarCell.
        /// </summary>
        public CalendarColumn() : base(new CalendarCell())
        {
        }
    }

    /// <summary>
    /// A date cell, shown as a short date and edited with a date picker.
    /// </summary>
    public class CalendarCell : DataGridViewTextBoxCell
    {
        public CalendarCell()
        {
            // The "d" pattern is the current culture's short date, the same text the picker's
            // Short format and ToShortDateString give.
            Style.Format = "d";
        }

        public override Type EditType => typeof(CalendarEditingControl);

        public override Type ValueType => typeof(DateTime);

        /// <summary>
        /// A new row starts at today's date with no time part.
        /// </summary>
        public override object DefaultNewRowValue => DateTime.Now.Date;

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            // This cast holds because EditType names CalendarEditingControl, so the grid's editing
            // control is one.
            CalendarEditingControl control = (CalendarEditingControl)DataGridView.EditingControl;
            // A DateTimePicker cannot show an empty value, so a cell with no DateTime (null or
            // DBNull) opens at today's date.
            control.Value = Value is DateTime ? (DateTime)Value : DateTime.Now.Date;
        }
    }

    /// <summary>
    /// The date picker that edits a CalendarCell.
    /// </summary>
    public class CalendarEditingControl : DateTimePicker, IDataGridViewEditingControl
    {
        public CalendarEditingControl()
        {
            Format = DateTimePickerFormat.Short;
        }

        public DataGridView EditingControlDataGridView { get; set; }

        public object EditingControlFormattedValue
        {
            get { return Value.ToShortDateString(); }
            set
            {
                // Values that are not strings are ignored. Text that cannot be parsed as a date
                // throws FormatException from DateTime.Parse.
                if (value is string)
                {
                    Value = DateTime.Parse((string)value);
                }
            }
        }

        public int EditingControlRowIndex { get; set; }

        public bool EditingControlValueChanged { get; set; }

        public Cursor EditingPanelCursor => Cursor;

        /// <summary>
        /// The picker keeps its size and place when its value changes.
        /// </summary>
        public bool RepositionEditingControlOnValueChange => false;

        /// <summary>
        /// The cell's colours go to the drop-down calendar, not to the picker's text box.
        /// </summary>
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            Font = dataGridViewCellStyle.Font;
            CalendarForeColor = dataGridViewCellStyle.ForeColor;
            CalendarMonthBackground = dataGridViewCellStyle.BackColor;
        }

        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            // The KeyCode mask drops the modifier bits, so Shift+Left is handled as Left.
            // Navigation keys stay with the picker to move between and change date parts. Any
            // other key goes to the grid when the grid wants it.
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Down:
                case Keys.Right:
                case Keys.Home:
                case Keys.End:
                case Keys.PageDown:
                case Keys.PageUp:
                    return true;
                default:
                    return !dataGridViewWantsInputKey;
            }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
        }

        protected override void OnValueChanged(EventArgs eventargs)
        {
            // Setting the flag and calling NotifyCurrentCellDirty lets the grid know there is a
            // value to commit. The null check covers a value change while no grid is attached.
            EditingControlValueChanged = true;
            if (EditingControlDataGridView != null)
            {
                EditingControlDataGridView.NotifyCurrentCellDirty(true);
            }
            base.OnValueChanged(eventargs);
        }
    }
}
