/*
 * A grid over a list of FilterLine objects: one row per line, with five columns for opened
 * brackets, field, operator, value and closed brackets. RefreshConditions rebuilds every row from
 * the list. A cell edit is written back to the line at the same index, so the rows and the list
 * must stay in step. Add and Remove change the list first and then rebuild the grid.
 */
namespace CommonUtils.Reporter
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Filtering;

    /// <summary>
    /// Edits a list of filter lines in a grid: the brackets opened before a line, its field, operator
    /// and value, the brackets closed after it. Add and Remove change the list; every edit sets
    /// IsChanged and raises DataChanged.
    /// </summary>
    public class QueryRestrictionsEditor : UserControl
    {
        private List<FilterLine> _conditions = new List<FilterLine>();
        private DataGridView grid;
        private Button btnAdd;
        private Button btnRemove;
        /// <summary>
        /// This is true while RefreshConditions adds rows, so the CellValueChanged raised by that
        /// filling is not taken as a user edit.
        /// </summary>
        private bool _filling;

        public QueryRestrictionsEditor()
        {
            grid = new DataGridView();
            grid.Name = "grid";
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.AllowUserToResizeRows = false;
            grid.RowHeadersVisible = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.MultiSelect = false;
            grid.EditMode = DataGridViewEditMode.EditOnEnter;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            grid.Columns.Add(NewTextColumn("(", 12));
            grid.Columns.Add(NewTextColumn("Field", 30));
            DataGridViewComboBoxColumn op = new DataGridViewComboBoxColumn();
            op.HeaderText = "Operator";
            op.FillWeight = 25;
            // The operator cells hold enum member names as strings; grid_CellValueChanged parses
            // them back with Enum.Parse.
            op.DataSource = Enum.GetNames(typeof(FieldOperator));
            grid.Columns.Add(op);
            grid.Columns.Add(NewTextColumn("Value", 40));
            grid.Columns.Add(NewTextColumn(")", 12));
            grid.CellValueChanged += grid_CellValueChanged;
            // A combo change stays pending in the cell until it is committed; committing on the
            // dirty-state change makes CellValueChanged fire as soon as an operator is picked.
            grid.CurrentCellDirtyStateChanged += (s, e) => { if (grid.CurrentCell is DataGridViewComboBoxCell) grid.CommitEdit(DataGridViewDataErrorContexts.Commit); };
            // Handling DataError with ThrowException false stops the grid from throwing or showing
            // its default error dialog for values it cannot format or parse.
            grid.DataError += (s, e) => e.ThrowException = false;

            btnAdd = new Button();
            btnAdd.Name = "btnAdd";
            btnAdd.Text = "&Add";
            btnAdd.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnAdd.Click += btnAdd_Click;
            btnRemove = new Button();
            btnRemove.Name = "btnRemove";
            btnRemove.Text = "&Remove";
            btnRemove.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnRemove.Click += btnRemove_Click;

            Controls.Add(grid);
            Controls.Add(btnAdd);
            Controls.Add(btnRemove);
            Size = new System.Drawing.Size(360, 200);
        }

        /// <summary>
        /// Raised when the user changes the conditions
        /// </summary>
        public event EventHandler DataChanged;

        /// <summary>
        /// The filter lines edited; never null (setting null empties the list)
        /// </summary>
        public List<FilterLine> ConditionsList
        {
            get { return _conditions; }
            set { _conditions = value ?? new List<FilterLine>(); }
        }

        /// <summary>
        /// The user changed the conditions
        /// </summary>
        public bool IsChanged { get; set; }

        /// <summary>
        /// Shows the lines of ConditionsList again
        /// </summary>
        public void RefreshConditions()
        {
            _filling = true;
            grid.Rows.Clear();
            // Counts are shown as text and the operator as its enum name, which matches one of the
            // combo column's names.
            foreach (FilterLine line in _conditions)
                grid.Rows.Add(line.OpenedBracketsCount.ToString(), line.FieldName, line.FieldOperator.ToString(), line.StringValue, line.ClosedBracketsCount.ToString());
            // under Mono with EditOnEnter the refill starts editing the first cell with an empty box: end it uncommitted
            grid.CancelEdit();
            _filling = false;
            // Remove is enabled only when there is a line to remove.
            btnRemove.Enabled = _conditions.Count > 0;
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            // The buttons sit in the bottom-right corner, Add 6 pixels left of Remove, and the
            // grid fills the height above them less a 6-pixel gap. For a 360x200 control and 75x23
            // buttons, Remove is at (285, 177), Add at (204, 177), and the grid is 171 high.
            btnRemove.Location = new System.Drawing.Point(Width - btnRemove.Width, Height - btnRemove.Height);
            btnAdd.Location = new System.Drawing.Point(btnRemove.Left - btnAdd.Width - 6, btnRemove.Top);
            grid.SetBounds(0, 0, Width, btnAdd.Top - 6);
            base.OnLayout(e);
        }

        private static DataGridViewTextBoxColumn NewTextColumn(string header, float weight)
        {
            DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
            column.HeaderText = header;
            column.FillWeight = weight;
            column.SortMode = DataGridViewColumnSortMode.NotSortable;
            return column;
        }

        private static int ToCount(object value)
        {
            int count;
            // Anything that is not a whole number above zero counts as 0: "3" gives 3, while "",
            // "abc" and "-2" give 0.
            return int.TryParse(Convert.ToString(value), out count) && count > 0 ? count : 0;
        }

        private void Changed()
        {
            IsChanged = true;
            if (DataChanged != null)
                DataChanged(this, EventArgs.Empty);
        }

        private void grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Header cells report RowIndex -1; an index at or past Count has no line to write to.
            if (_filling || e.RowIndex < 0 || e.RowIndex >= _conditions.Count)
                return;
            FilterLine line = _conditions[e.RowIndex];
            DataGridViewCellCollection cells = grid.Rows[e.RowIndex].Cells;
            // All five cells are read back, not only the changed one, so the line always matches
            // its row.
            line.OpenedBracketsCount = ToCount(cells[0].Value);
            line.FieldName = Convert.ToString(cells[1].Value);
            // Enum.Parse needs a FieldOperator name; the combo column offers only those names.
            line.FieldOperator = (FieldOperator)Enum.Parse(typeof(FieldOperator), Convert.ToString(cells[2].Value));
            line.StringValue = Convert.ToString(cells[3].Value);
            line.ClosedBracketsCount = ToCount(cells[4].Value);
            Changed();
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            FilterLine line = new FilterLine();
            // A new line defaults to field "event id", Equal and an empty value; its bracket
            // counts are not set here.
            line.FieldName = "event id";
            line.FieldOperator = FieldOperator.Equal;
            line.FieldType = FieldType.None;
            line.StringValue = "";
            _conditions.Add(line);
            // Rebuilding from the list puts the new row at the same index as the new line.
            RefreshConditions();
            Changed();
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            // CurrentRow is null when the grid has no rows or no current cell; the index check
            // skips a row with no matching line.
            if (grid.CurrentRow == null || grid.CurrentRow.Index >= _conditions.Count)
                return;
            // The line leaves the list before the grid is rebuilt, which keeps row and list
            // indexes aligned.
            _conditions.RemoveAt(grid.CurrentRow.Index);
            RefreshConditions();
            Changed();
        }
    }
}
