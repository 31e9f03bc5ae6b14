/*
 * Converts DataTables and DataSets into GemBox workbooks, one worksheet per table, and reads one
 * worksheet back into a DataTable with inferred column types. Exports clean the source table's
 * string cells in place, write each table with a header row, then replace headers with column
 * captions. Import loads the file, picks a sheet and builds columns from the header row. It then
 * runs two extraction passes: the first records each column's type from the first data row into
 * the static ColumnTypes, and a scan of the remaining rows turns mixed columns into strings before
 * the second pass fills the returned table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using GemBox.Spreadsheet;
using MercatorApi;
using MercatorExporter;
using MercatorImporter;
using MercatorUi;

namespace Spreadsheets
{
    internal static class SpreadsheetHelper
    {

        #region "alertes"

        private static string license = "EEH1-URSP-T7P6-FQ68";
        /// <summary>
        /// Shared by ImportExcelFile and ExtractDataToDataTable; it is null outside an import,
        /// created just before the first extraction pass and reset to null once the final column
        /// types are chosen.
        /// </summary>
        internal static Dictionary<string, Type> ColumnTypes = null;

        /// <summary>
        /// Compares sha1 with Api.Xsha1 of fixed text joined to the current time, formatted with
        /// the invariant culture, so the caller must derive the same value from the same clock
        /// format; any mismatch throws ApplicationException.
        /// </summary>
        internal static void VerifyChecksum(string sha1)
        {
            if (sha1 != Api.Xsha1("Paris" + DateTime.Now.ToString("DATE_FORMAT_PLACEHOLDER", DateTimeFormatInfo.InvariantInfo) + "magnetic"))
            {
                throw new ApplicationException("dll introuvable");
            }
        }

        #endregion

        internal static ExcelFile ConvertDataTable(DataTable dt)
        {

            SpreadsheetInfo.SetLicense(license);
            var ef = new ExcelFile();

            // Cleaning writes back into dt itself, so the caller's table is changed by the export.
            foreach (DataRow dr in dt.Rows)
            {
                foreach (DataColumn dc in dt.Columns)
                {
                    if (!dc.ReadOnly && dc.DataType == typeof(string))
                    {
                        // A DBNull cell becomes an empty string here, because DBNull.ToString()
                        // returns an empty string.
                        dr[dc.ColumnName] = dr[dc.ColumnName].ToString()
                            .TrimEnd()
                            .Replace(Exporter.RuptureChar, "");
                    }
                }
            }

            // The sheet and the caption pass both use dt2, the table returned by these Api
            // helpers, rather than dt.
            DataTable dt2 = Api.DataTableRemoveBytes(dt);
            dt2 = Api.DataTableChangeColumnType(dt2, typeof(Guid), typeof(string));

            // The ternary truncates to 31 characters, the sheet name limit; a 40-character table
            // name keeps its first 31. Without a name, the sheet is called "Export " with a
            // trailing space.
            ExcelWorksheet ew = ef.Worksheets.Add(Api.Iif(dt2.TableName == "", "Export ", dt.TableName.Length <= 31 ? dt.TableName : dt.TableName.Substring(0, 31)));
            // true writes the column names into row 0 with data from row 1 down; _Heads relies on
            // that layout.
            ew.InsertDataTable(dt2, "A1", true);
            _Heads(ew, dt2);
            return ef;

        }

        internal static ExcelFile ConvertDataSet(DataSet ds)
        {

            SpreadsheetInfo.SetLicense(license);
            var ef = new ExcelFile();

            int tableNumber = 1;

            // Tables become sheets in collection order, and each table's string cells are cleaned
            // in place as in ConvertDataTable.
            foreach (DataTable dt in ds.Tables)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    foreach (DataColumn dc in dt.Columns)
                    {
                        if (!dc.ReadOnly && dc.DataType == typeof(string))
                        {
                            dr[dc.ColumnName] = dr[dc.ColumnName].ToString()
                                .TrimEnd()
                                .Replace(Exporter.RuptureChar, "");
                        }
                    }
                }

                DataTable dt2 = Api.DataTableRemoveBytes(dt);
                dt2 = Api.DataTableChangeColumnType(dt2, typeof(Guid), typeof(string));

                // tableNumber counts every table, named or not. An unnamed second table is
                // therefore "Export 2" even when the first had a name.
                ExcelWorksheet ew = ef.Worksheets.Add(Api.Iif(dt2.TableName == "", "Export " + tableNumber.ToString(), dt.TableName.Length <= 31 ? dt.TableName : dt.TableName.Substring(0, 31)));
                ew.InsertDataTable(dt2, "A1", true);
                _Heads(ew, dt2);
                tableNumber += 1;
            }

            return ef;

        }

        /// <summary>
        /// Replaces a header cell with the column caption when the caption is non-blank and differs
        /// from the name. columnIndex advances for every column, so it stays aligned with the
        /// columns written by InsertDataTable. A failed write keeps the column name.
        /// </summary>
        static void _Heads(ExcelWorksheet ew, DataTable dt)
        {
            int columnIndex = 0;
            foreach (DataColumn dc in dt.Columns)
            {
                if (dc.Caption != null)
                {
                    if (dc.Caption.Trim() != "")
                    {
                        if (dc.ColumnName != dc.Caption)
                        {
                            try
                            {
                                // Row 0 is the header row written by InsertDataTable.
                                ew.Cells[0, columnIndex].Value = dc.Caption;
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                columnIndex += 1;
            }
        }

        /// <summary>
        /// isXls true loads the older format. wsNumber -1 means no sheet was chosen. Returns
        /// null when the picker is cancelled or the first header cell is not usable text.
        /// </summary>
        internal static ImporterResults ImportExcelFile(string fileName, bool isXls, int wsNumber)
        {

            // A missing file gives a localized message with a null table instead of an exception.
            if (!System.IO.File.Exists(fileName))
            {
                return new ImporterResults(_Divers.Iif_langue(Globals.Langue, "Fichier introuvable", "File cannot be found", "El archivo no se encuentra"), null);
            }

            SpreadsheetInfo.SetLicense(license);
            ExcelFile ef = new ExcelFile();
            if (isXls)
            {
                ef.LoadXls(fileName);
            }
            else
            {
                ef.LoadXlsx(fileName, XlsxOptions.None);
            }
            if (ef.Worksheets.Count == 0)
            {
                return new ImporterResults(_Divers.Iif_langue(Globals.Langue, "Le document ne possède pas de pages", "This document has no sheets", "El documento no tiene páginas"), null);
            }

            ExcelWorksheet ew;

            if (wsNumber > -1)
            {
                // Example: with 3 sheets, wsNumber 2 selects the third sheet and wsNumber 3
                // returns the error result.
                if (wsNumber > ef.Worksheets.Count - 1)
                {
                    return new ImporterResults(string.Format(_Divers.Iif_langue(Globals.Langue, "Le document ne possède pas la page numero {0}", "This document has not worksheet number {0}", "El documento no tiene pagina numero {0}"), wsNumber), null);
                }
                ew = ef.Worksheets[wsNumber];
            }
            else
            {
                if (ef.Worksheets.Count == 1)
                {
                    ew = ef.Worksheets[0];
                }
                else
                {
                    // The picker is owned by Globals.iw; any result other than OK returns null, so
                    // callers must handle a null result as well as an error message.
                    using (WorksheetPickerForm wc = new WorksheetPickerForm(ef.Worksheets))
                    {
                        if (wc.ShowDialog(Globals.iw) != DialogResult.OK)
                        {
                            return null;
                        }
                        ew = ef.Worksheets[wc.SelectedIndex];
                    }
                }
            }

            // At least a header row and one data row are needed, because the type pass reads row
            // 1.
            if (ew.Rows.Count < 2)
            {
                return new ImporterResults(_Divers.Iif_langue(Globals.Langue, "Le document ne possède pas 2 lignes", "This document has not 2 rows", "El documento no tiene 2 filas"), null);
            }
            DataTable dt = new DataTable();
            // Headers are read left to right and stop at the first empty or non-text cell, so dt
            // column i matches sheet column i. Names are trimmed at the end and upper-cased, so
            // "Name " and "name" count as duplicates.
            foreach (ExcelCell ec in ew.Rows[0].Cells)
            {
                if (ec.Value is String)
                {
                    if (ec.Value.ToString() != "")
                    {

                        // Importe tous les alias à partir de la ligne 0
                        if (dt.Columns.Contains(ec.Value.ToString().TrimEnd().ToUpper()))
                        {

                            return new ImporterResults(_Divers.Iif_langue(Globals.Langue, "Libellé de colonne en double : ", "Duplicate column : ", "Caption of column in double : ") + ec.Value.ToString().ToUpper() + " !", null);
                        }
                        else
                        {
                            dt.Columns.Add(ec.Value.ToString().TrimEnd().ToUpper(), typeof(String));
                        }

                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }

            if (dt.Columns.Count == 0)
            {
                // Reached when the first header cell is empty or not text.
                return null;
            }

            ColumnTypes = new Dictionary<string, Type>();
            // Row count 1 limits this pass to the first data row. The handler writes into
            // ColumnTypes, which is why the dictionary is created just before, and the handler is
            // detached so the second pass uses only ExtractDataToDataTable2.
            ew.ExtractDataEvent += new ExcelWorksheet.ExtractDataEventHandler(ExtractDataToDataTable);
            ew.ExtractToDataTable(dt, 1, ExtractDataOptions.StopAtEmptyRow, ew.Rows[1], ew.Columns[0]);
            ew.ExtractDataEvent -= new ExcelWorksheet.ExtractDataEventHandler(ExtractDataToDataTable);

            DataTable dt2 = new DataTable();
            foreach (DataColumn dc in dt.Columns)
            {
                // Columns without a recorded type stay string. For a typed column, every later row
                // is scanned over the whole used range, not only up to the first empty row. One
                // differing non-null value makes the column string: 12 in row 1 records decimal,
                // and "n/a" in row 3 turns the column into string.
                if (ColumnTypes.ContainsKey(dc.ColumnName))
                {
                    // Valid as a sheet column index because the header columns start at column 0
                    // with no gaps.
                    int colonne = Api.DataTableColumnIndex(dt, dc.ColumnName);
                    bool otherType = false;
                    for (int i = 2; i < ew.Rows.Count; i++)
                    {
                        ExcelCell cell = ew.Cells[i, colonne];
                        if (cell.Value != null)
                        {
                            if (_Type(cell.Value.GetType()) != ColumnTypes[dc.ColumnName])
                            {
                                otherType = true;
                                break;
                            }
                        }
                    }
                    if (otherType)
                    {
                        dt2.Columns.Add(dc.ColumnName, typeof(String));
                    }
                    else
                    {
                        dt2.Columns.Add(dc.ColumnName, ColumnTypes[dc.ColumnName]);
                    }
                }
                else
                {
                    dt2.Columns.Add(dc.ColumnName, typeof(String));
                }
            }
            dt = null;
            ColumnTypes = null;

            ew.ExtractDataEvent += new ExcelWorksheet.ExtractDataEventHandler(ExtractDataToDataTable2);
            // Reads up to every row below the header, stopping at the first empty row;
            // ExtractDataToDataTable2 converts each value to fit the chosen column types.
            ew.ExtractToDataTable(dt2, ew.Rows.Count - 1, ExtractDataOptions.StopAtEmptyRow, ew.Rows[1], ew.Columns[0]);
            ew.ExtractDataEvent -= new ExcelWorksheet.ExtractDataEventHandler(ExtractDataToDataTable2);

            return new ImporterResults("", dt2);

        }

        /// <summary>
        /// Maps all numeric types to decimal, so an integer cell and a 2.5 cell count as the same
        /// type in the mixed-column check.
        /// </summary>
        private static Type _Type(Type t)
        {
            if (Api.TypeIsNumeric(t))
            {
                return typeof(decimal);
            }

            return t;
        }

        private static void ExtractDataToDataTable(object sender, ExtractDataDelegateEventArgs e)
        {
            // Dictionary.Add throws on a repeated key; one extracted row gives each column a
            // single entry.
            ColumnTypes.Add(e.Mapping.DataSetColumn, _Type(e.ExcelValue.GetType()));
            e.Action = ExtractDataEventAction.Continue;
        }

        private static void ExtractDataToDataTable2(object sender, ExtractDataDelegateEventArgs e)
        {
            // Values reported with an extraction error are left untouched.
            if (e.ErrorID == ExtractDataError.None)
            {
                if (e.ExcelValue != null)
                {
                    if (Api.TypeIsNumeric(e.ExcelValue.GetType()))
                    {
                        try
                        {
                            // A number outside decimal's range, such as 1E30, makes
                            // Convert.ToDecimal throw; the catch lets it fall through and be
                            // stored as the string "1E+30".
                            e.DataTableValue = Convert.ToDecimal(e.ExcelValue);
                            e.Action = ExtractDataEventAction.Continue;
                            return;
                        }
                        catch
                        {
                        }
                    }
                }

                // Non-numeric values are stored as their text and a null cell stays null.
                e.DataTableValue = e.ExcelValue == null ? null : e.ExcelValue.ToString();
                e.Action = ExtractDataEventAction.Continue;
            }
        }

    }
}
