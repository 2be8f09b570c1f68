// Stand-in for LORVAVEX.MINETRA.WinForms.Common.Classes.CLS_Excel: writes the grid's visible columns and
// rows to an .xlsx (ClosedXML) and opens it with the desktop's default program.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

namespace LORVAVEX.MINETRA.WinForms.Common.Classes
{
    public static class CLS_Excel
    {
        public static void ExportAndOpenExcelFile(GridControl grid)
        {
            var view = (GridView)grid.MainView;
            var columns = view.VisibleColumns.ToList();
            string file = Path.Combine(Path.GetTempPath(), grid.Name + DateTime.Now.ToString("_yyyyMMdd_HHmmss") + ".xlsx");
            using (var book = new XLWorkbook())
            {
                var sheet = book.Worksheets.Add("Reporte");
                for (int c = 0; c < columns.Count; c++)
                {
                    sheet.Cell(1, c + 1).Value = columns[c].Caption;
                    if (columns[c].DisplayFormat.FormatString == "c2")
                        sheet.Column(c + 1).Style.NumberFormat.Format = "$#,##0.00";
                }
                for (int r = 0; r < view.RowCount; r++)
                    for (int c = 0; c < columns.Count; c++)
                    {
                        object value = view.GetRowCellValue(r, columns[c]);
                        if (value != DBNull.Value) sheet.Cell(r + 2, c + 1).SetValue(value);
                    }
                book.SaveAs(file);
            }
            // Mono's shell execute tries to run the .xlsx itself; xdg-open hands it to the desktop's default program.
            Process.Start("xdg-open", "\"" + file + "\"");
        }
    }
}
