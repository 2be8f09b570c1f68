// Stand-in for DevExpress.XtraGrid: a GridControl on a DataGridView that shows its GridView's visible
// columns (captions, VisibleIndex order, display formats) and the rows ordered by the SortInfo columns.
// Grouping is not drawn: the rows stay flat, in group order.
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class GridControl : UserControl, ISupportInitialize
    {
        private object dataSource;

        internal readonly DataGridView Grid = new DataGridView
        {
            Dock = DockStyle.Fill,
            ReadOnly = true,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            AutoGenerateColumns = false,
            RowHeadersVisible = false
        };

        public GridControl()
        {
            Controls.Add(Grid);
        }

        public BaseView MainView { get; set; }
        public object MenuManager { get; set; }
        public List<BaseView> ViewCollection { get; } = new List<BaseView>();

        public object DataSource
        {
            get { return dataSource; }
            set { dataSource = value; RefreshDataSource(); }
        }

        /// <summary>
        /// Only a DataTable is shown here; other sources XtraGrid binds, such as a DataView or a
        /// list, leave this grid empty.
        /// </summary>
        public void RefreshDataSource()
        {
            (MainView as GridView)?.Bind(Grid, dataSource as DataTable);
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        /// <summary>
        /// The grid is read-only whatever this holds, unlike XtraGrid, where only false stops
        /// editing of the column.
        /// </summary>
        public bool AllowEdit { get; set; } = true;
    }

    public class GridColumn : Component
    {
        public string Caption { get; set; }
        public string FieldName { get; set; }
        public string Name { get; set; }
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        /// <summary>
        /// Visible and VisibleIndex are kept apart in this stub; in XtraGrid setting one updates
        /// the other, and a VisibleIndex of -1 hides the column.
        /// </summary>
        public bool Visible { get; set; }
        public int VisibleIndex { get; set; } = -1;
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
    }

    public class GridColumnSortInfo
    {
        public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder)
        {
            Column = column;
            SortOrder = sortOrder;
        }

        public GridColumn Column { get; }
        public ColumnSortOrder SortOrder { get; }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public class BaseView : Component, ISupportInitialize
    {
        public GridControl GridControl { get; set; }
        public string Name { get; set; }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridOptionsPrint
    {
        public bool AutoWidth { get; set; } = true;
    }

    public class GridOptionsView
    {
        /// <summary>
        /// Ignored by this stub, while in XtraGrid true stretches the columns to fill the view's
        /// width.
        /// </summary>
        public bool ColumnAutoWidth { get; set; } = true;
    }

    public class GridView : BaseView
    {
        private DataView rows;

        public List<GridColumn> Columns { get; } = new List<GridColumn>();
        public List<GridColumnSortInfo> SortInfo { get; } = new List<GridColumnSortInfo>();
        public int GroupCount { get; set; }
        public GridOptionsPrint OptionsPrint { get; } = new GridOptionsPrint();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();

        public IEnumerable<GridColumn> VisibleColumns => Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex);

        public int RowCount => rows?.Count ?? 0;

        public object GetRowCellValue(int rowHandle, GridColumn column)
        {
            // An invalid row handle throws here, while XtraGrid returns null for it.
            return rows[rowHandle][column.FieldName];
        }

        public void BestFitColumns()
        {
            GridControl.Grid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        }

        // Groups are not drawn by the stand-in, so there is nothing to expand.
        public void ExpandAllGroups() { }

        internal void Bind(DataGridView grid, DataTable table)
        {
            grid.DataSource = null;
            grid.Columns.Clear();
            foreach (GridColumn column in VisibleColumns)
            {
                var gridColumn = new DataGridViewTextBoxColumn { Name = column.Name, DataPropertyName = column.FieldName, HeaderText = column.Caption };
                gridColumn.DefaultCellStyle.Format = column.DisplayFormat.FormatString;
                grid.Columns.Add(gridColumn);
            }
            rows = null;
            if (table != null)
            {
                string sort = string.Join(", ", SortInfo.Where(s => table.Columns.Contains(s.Column.FieldName))
                    .Select(s => "[" + s.Column.FieldName + "]" + (s.SortOrder == ColumnSortOrder.Descending ? " DESC" : " ASC")));
                rows = new DataView(table, "", sort, DataViewRowState.CurrentRows);
            }
            grid.DataSource = rows;
        }
    }
}
