/*
 * Two adapters, Xls and Xlsx, offer the same export and import calls for the older binary and the
 * newer Open XML spreadsheet formats. They differ only in the save call and in the isXls flag
 * passed to SpreadsheetHelper.ImportExcelFile. Every method first passes sha1 to
 * SpreadsheetHelper.VerifyChecksum, which throws on a mismatch, so nothing is converted or read
 * without a matching value. Exports build an ExcelFile from a table or data set, save it, and
 * report success by whether the file exists afterwards.
 */
using System.Data;
using System.IO;
using GemBox.Spreadsheet;
using MercatorApi;
using MercatorExporter;
using MercatorImporter;
using MercatorUi;
using Spreadsheets;

namespace MercatorXlsx
{
    #region xls

    /// <summary>
    /// Binary-format adapter: saves with SaveXls and imports with isXls set to true.
    /// </summary>
    public class Xls : IXlsxExporter, IXlsxImporter
    {

        public bool Export(DataTable dt, string fileName, string sha1)
        {

            SpreadsheetHelper.VerifyChecksum(sha1);
            ExcelFile ef = SpreadsheetHelper.ConvertDataTable(dt);
            ef.SaveXls(fileName);
            return File.Exists(fileName);

        }

        public bool Export(DataSet ds, string fileName, string sha1)
        {

            SpreadsheetHelper.VerifyChecksum(sha1);
            ExcelFile ef = SpreadsheetHelper.ConvertDataSet(ds);
            ef.SaveXls(fileName);
            return File.Exists(fileName);

        }

        public ImporterResults ImportToDataTable(string fileName, string sha1)
        {
            SpreadsheetHelper.VerifyChecksum(sha1);
            // -1 leaves the sheet choice to ImportExcelFile: the only sheet, or a picker dialog
            // when there are several.
            return SpreadsheetHelper.ImportExcelFile(fileName, true, -1);
        }

        public ImporterResults ImportToDataTable(string fileName, int numWorksheet, string sha1)
        {
            SpreadsheetHelper.VerifyChecksum(sha1);
            // numWorksheet is zero-based; an index past the last sheet comes back as an error
            // message in the result, not as an exception.
            return SpreadsheetHelper.ImportExcelFile(fileName, true, numWorksheet);
        }

    }

    #endregion

    #region xlsx

    /// <summary>
    /// Open XML counterpart of Xls: SaveXlsx on export and isXls false on import, so loading goes
    /// through LoadXlsx.
    /// </summary>
    public class Xlsx : IXlsxExporter, IXlsxImporter
    {

        public bool Export(DataTable dt, string fileName, string sha1)
        {

            SpreadsheetHelper.VerifyChecksum(sha1);
            ExcelFile ef = SpreadsheetHelper.ConvertDataTable(dt);
            ef.SaveXlsx(fileName);
            return File.Exists(fileName);

        }

        public bool Export(DataSet ds, string fileName, string sha1)
        {

            SpreadsheetHelper.VerifyChecksum(sha1);
            ExcelFile ef = SpreadsheetHelper.ConvertDataSet(ds);
            ef.SaveXlsx(fileName);
            return File.Exists(fileName);

        }

        public ImporterResults ImportToDataTable(string fileName, string sha1)
        {
            SpreadsheetHelper.VerifyChecksum(sha1);
            return SpreadsheetHelper.ImportExcelFile(fileName, false, -1);
        }

        public ImporterResults ImportToDataTable(string fileName, int numWorksheet, string sha1)
        {
            SpreadsheetHelper.VerifyChecksum(sha1);
            return SpreadsheetHelper.ImportExcelFile(fileName, false, numWorksheet);
        }

    }

    #endregion

}
