// Replacement for GemBox.Spreadsheet, which no registry serves: the sheet and cell model that the plug-in calls,
// with the reading and writing of .xls and .xlsx files handed on to NPOI.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace GemBox.Spreadsheet
{
    public static class SpreadsheetInfo
    {
        /// <summary>The key given to SetLicense; this replacement has no licensing of its own.</summary>
        public static string License { get; private set; }

        public static void SetLicense(string key)
        {
            License = key;
        }
    }

    public enum XlsxOptions { None }
    public enum ExtractDataOptions { StopAtEmptyRow }
    public enum ExtractDataError { None, WrongType }
    /// <summary>Only Continue stores DataTableValue in the row.</summary>
    public enum ExtractDataEventAction { None, Continue }

    public class ExcelFile
    {
        public ExcelWorksheetCollection Worksheets { get; } = new ExcelWorksheetCollection();

        public void LoadXls(string fileName)
        {
            using (FileStream fs = File.OpenRead(fileName))
            {
                Load(new HSSFWorkbook(fs));
            }
        }

        public void LoadXlsx(string fileName, XlsxOptions options)
        {
            using (FileStream fs = File.OpenRead(fileName))
            {
                Load(new XSSFWorkbook(fs));
            }
        }

        public void SaveXls(string fileName)
        {
            Save(new HSSFWorkbook(), fileName);
        }

        public void SaveXlsx(string fileName)
        {
            Save(new XSSFWorkbook(), fileName);
        }

        /// <summary>
        /// Keeps only cell values, taking a formula's cached result and dropping formulas and
        /// styles, whereas GemBox.Spreadsheet keeps a cell's formula and formatting when it loads a
        /// file.
        /// </summary>
        void Load(IWorkbook workbook)
        {
            for (int i = 0; i < workbook.NumberOfSheets; i++)
            {
                ISheet sheet = workbook.GetSheetAt(i);
                ExcelWorksheet ew = Worksheets.Add(sheet.SheetName);
                foreach (IRow row in sheet)
                {
                    foreach (ICell cell in row)
                    {
                        CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
                        ew.Cells[cell.RowIndex, cell.ColumnIndex].Value =
                            type == CellType.String ? cell.StringCellValue
                            : type == CellType.Boolean ? cell.BooleanCellValue
                            : type != CellType.Numeric ? null
                            : DateUtil.IsCellDateFormatted(cell) ? cell.DateCellValue
                            : (object)cell.NumericCellValue;
                    }
                }
            }
        }

        /// <summary>
        /// Writes only values, with one fixed date format for every DateTime cell, whereas
        /// GemBox.Spreadsheet also writes each cell's own style and formula.
        /// </summary>
        void Save(IWorkbook workbook, string fileName)
        {
            ICellStyle dateStyle = workbook.CreateCellStyle();
            dateStyle.DataFormat = workbook.CreateDataFormat().GetFormat("yyyy-mm-dd hh:mm:ss");
            foreach (ExcelWorksheet ew in Worksheets)
            {
                ISheet sheet = workbook.CreateSheet(ew.Name);
                int rowCount = ew.Rows.Count;
                for (int r = 0; r < rowCount; r++)
                {
                    List<ExcelCell> cells = ew.Rows[r].Cells;
                    for (int c = 0; c < cells.Count; c++)
                    {
                        object value = cells[c].Value;
                        if (value == null || value is DBNull)
                        {
                            continue;
                        }
                        ICell cell = (sheet.GetRow(r) ?? sheet.CreateRow(r)).CreateCell(c);
                        TypeCode code = Type.GetTypeCode(value.GetType());
                        if (value is DateTime date)
                        {
                            cell.SetCellValue(date);
                            cell.CellStyle = dateStyle;
                        }
                        else if (value is bool b)
                        {
                            cell.SetCellValue(b);
                        }
                        else if (code >= TypeCode.SByte && code <= TypeCode.Decimal)
                        {
                            cell.SetCellValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            cell.SetCellValue(value.ToString());
                        }
                    }
                }
            }
            using (FileStream fs = File.Create(fileName))
            {
                workbook.Write(fs);
            }
        }
    }

    public class ExcelWorksheetCollection : Collection<ExcelWorksheet>
    {
        public ExcelWorksheet Add(string name)
        {
            ExcelWorksheet ew = new ExcelWorksheet(name);
            Add(ew);
            return ew;
        }
    }

    public class ExcelCell
    {
        public object Value { get; set; }
    }

    public class ExcelRow
    {
        internal ExcelRow(int index)
        {
            Index = index;
        }

        internal int Index { get; }
        /// <summary>The row's cells from column 0 on; an empty one has Value null.</summary>
        public List<ExcelCell> Cells { get; } = new List<ExcelCell>();

        internal bool HasValue
        {
            get { return Cells.Exists(cell => cell.Value != null); }
        }
    }

    public class ExcelColumn
    {
        internal ExcelColumn(int index)
        {
            Index = index;
        }

        internal int Index { get; }
    }

    public class ExcelRowCollection
    {
        readonly List<ExcelRow> rows = new List<ExcelRow>();

        public ExcelRow this[int index]
        {
            get
            {
                while (rows.Count <= index)
                {
                    rows.Add(new ExcelRow(rows.Count));
                }
                return rows[index];
            }
        }

        /// <summary>The index of the last row holding a value, plus one.</summary>
        public int Count
        {
            get { return rows.FindLastIndex(row => row.HasValue) + 1; }
        }
    }

    public class ExcelColumnCollection
    {
        public ExcelColumn this[int index]
        {
            get { return new ExcelColumn(index); }
        }
    }

    public class ExcelCellCollection
    {
        readonly ExcelRowCollection rows;

        internal ExcelCellCollection(ExcelRowCollection rows)
        {
            this.rows = rows;
        }

        public ExcelCell this[int row, int column]
        {
            get
            {
                List<ExcelCell> cells = rows[row].Cells;
                while (cells.Count <= column)
                {
                    cells.Add(new ExcelCell());
                }
                return cells[column];
            }
        }
    }

    public class ExtractDataDelegateEventArgs : EventArgs
    {
        public DataColumnMapping Mapping { get; internal set; }
        public object ExcelValue { get; internal set; }
        public object DataTableValue { get; set; }
        public ExtractDataError ErrorID { get; internal set; }
        public ExtractDataEventAction Action { get; set; }
    }

    public class ExcelWorksheet
    {
        public delegate void ExtractDataEventHandler(object sender, ExtractDataDelegateEventArgs e);

        public event ExtractDataEventHandler ExtractDataEvent;

        internal ExcelWorksheet(string name)
        {
            Name = name;
            Cells = new ExcelCellCollection(Rows);
        }

        public string Name { get; }
        public ExcelRowCollection Rows { get; } = new ExcelRowCollection();
        public ExcelColumnCollection Columns { get; } = new ExcelColumnCollection();
        public ExcelCellCollection Cells { get; }

        /// <summary>Writes the column names at startCell when columnHeaders, then the values below; returns the rows written.</summary>
        public int InsertDataTable(DataTable dt, string startCell, bool columnHeaders)
        {
            int i = 0, column = 0;
            for (; char.IsLetter(startCell[i]); i++)
            {
                column = column * 26 + char.ToUpperInvariant(startCell[i]) - 'A' + 1;
            }
            int row = int.Parse(startCell.Substring(i), CultureInfo.InvariantCulture) - 1;
            column -= 1;
            if (columnHeaders)
            {
                for (int c = 0; c < dt.Columns.Count; c++)
                {
                    Cells[row, column + c].Value = dt.Columns[c].ColumnName;
                }
                row += 1;
            }
            foreach (DataRow dr in dt.Rows)
            {
                for (int c = 0; c < dt.Columns.Count; c++)
                {
                    Cells[row, column + c].Value = dr[c];
                }
                row += 1;
            }
            return dt.Rows.Count + (columnHeaders ? 1 : 0);
        }

        /// <summary>
        /// Reads at most numberOfRows rows from startRow into dt, DataTable column i from sheet column startColumn + i,
        /// stopping at the first row whose cells are all empty. Each non-empty cell raises ExtractDataEvent.
        /// </summary>
        public void ExtractToDataTable(DataTable dt, int numberOfRows, ExtractDataOptions options, ExcelRow startRow, ExcelColumn startColumn)
        {
            for (int r = startRow.Index; r < startRow.Index + numberOfRows; r++)
            {
                if (!Rows[r].HasValue)
                {
                    break;
                }
                DataRow dr = dt.NewRow();
                for (int c = 0; c < dt.Columns.Count; c++)
                {
                    object value = Cells[r, startColumn.Index + c].Value;
                    if (value == null)
                    {
                        continue;
                    }
                    ExtractDataError error = ExtractDataError.None;
                    try
                    {
                        Convert.ChangeType(value, dt.Columns[c].DataType, CultureInfo.InvariantCulture);
                    }
                    catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
                    {
                        error = ExtractDataError.WrongType;
                    }
                    ExtractDataDelegateEventArgs e = new ExtractDataDelegateEventArgs
                    {
                        Mapping = new DataColumnMapping(c.ToString(CultureInfo.InvariantCulture), dt.Columns[c].ColumnName),
                        ExcelValue = value,
                        DataTableValue = value,
                        ErrorID = error
                    };
                    ExtractDataEvent?.Invoke(this, e);
                    if (e.Action == ExtractDataEventAction.Continue)
                    {
                        dr[c] = e.DataTableValue ?? DBNull.Value;
                    }
                }
                dt.Rows.Add(dr);
            }
        }
    }
}
