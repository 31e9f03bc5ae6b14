/*
 * Checks the export side. SpreadsheetHelper.ConvertDataTable and ConvertDataSet build an
 * ExcelFile, and SaveAndRead writes it to a temporary .xls or .xlsx file and reads it back with
 * NPOI to inspect cells and sheet names. The last test checks that the Xls and Xlsx entry points
 * refuse a wrong sha1. The assembly attribute below turns off parallel runs for every test class,
 * because ImportTests changes the static Globals.Langue and shows modal forms.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using GemBox.Spreadsheet;
using MercatorExporter;
using MercatorXlsx;
using NPOI.SS.UserModel;
using Spreadsheets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ExportTests
{
    /// <summary>
    /// Writes through the stub's own SaveXls or SaveXlsx into a unique temporary file, deletes it
    /// once NPOI has opened it, and returns the sheets in workbook order.
    /// </summary>
    static ISheet[] SaveAndRead(ExcelFile ef, string extension)
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
        if (extension == ".xls") ef.SaveXls(path); else ef.SaveXlsx(path);
        using (IWorkbook workbook = WorkbookFactory.Create(path))
        {
            File.Delete(path);
            ISheet[] sheets = new ISheet[workbook.NumberOfSheets];
            for (int i = 0; i < sheets.Length; i++) sheets[i] = workbook.GetSheetAt(i);
            return sheets;
        }
    }

    [Theory]
    [InlineData(".xls")]
    [InlineData(".xlsx")]
    public void DataTableIsWrittenCleanedAndTyped(string extension)
    {
        DataTable dt = new DataTable("Clients");
        dt.Columns.Add("Name").Caption = "Nom du client";
        dt.Columns.Add("Photo", typeof(byte[]));
        dt.Columns.Add("Id", typeof(Guid));
        dt.Columns.Add("Qty", typeof(int));
        dt.Columns.Add("When", typeof(DateTime));
        Guid id = Guid.NewGuid();
        // A name holding the break marker and trailing spaces; the assertion below shows the
        // helper turns it into "Dupont" inside dt itself, not only in the sheet.
        dt.Rows.Add("Du" + Exporter.RuptureChar + "pont  ", new byte[] { 1 }, id, 7, new DateTime(2026, 3, 4, 5, 6, 7));

        ISheet sheet = SaveAndRead(SpreadsheetHelper.ConvertDataTable(dt), extension)[0];

        Assert.Equal("Dupont", dt.Rows[0]["Name"]);
        Assert.Equal("Clients", sheet.SheetName);
        IRow header = sheet.GetRow(0), row = sheet.GetRow(1);
        // Headers come from captions, not column names. The byte[] Photo column is dropped, so Id
        // moves to column 1 and the row ends after four cells.
        Assert.Equal(new[] { "Nom du client", "Id", "Qty", "When" }, new[] { 0, 1, 2, 3 }.Select(i => header.GetCell(i).StringCellValue));
        Assert.Equal(4, header.LastCellNum);
        Assert.Equal("Dupont", row.GetCell(0).StringCellValue);
        // A Guid is not a numeric type, so it is written as its string form.
        Assert.Equal(id.ToString(), row.GetCell(1).StringCellValue);
        Assert.Equal(7, row.GetCell(2).NumericCellValue);
        // The date reads back as a date only because the stub's Save gives DateTime cells a date
        // format.
        Assert.Equal(new DateTime(2026, 3, 4, 5, 6, 7), row.GetCell(3).DateCellValue);
    }

    [Fact]
    public void DataSetGivesOneSheetPerTableInOrder()
    {
        DataSet ds = new DataSet();
        ds.Tables.Add("Second").Columns.Add("A");
        // A 40-character table name comes back cut to its first 31 characters, the length Excel
        // allows for a sheet name.
        ds.Tables.Add(new string('x', 40)).Columns.Add("B");

        ISheet[] sheets = SaveAndRead(SpreadsheetHelper.ConvertDataSet(ds), ".xlsx");

        Assert.Equal(new[] { "Second", new string('x', 31) }, sheets.Select(s => s.SheetName));
        // A table with no rows still gets its header row.
        Assert.Equal("B", sheets[1].GetRow(0).GetCell(0).StringCellValue);
    }

    [Fact]
    public void WrongSha1IsRefused()
    {
        string path = Path.Combine(Path.GetTempPath(), "refused.xls");
        foreach (Action call in new Action[]
        {
            () => new Xls().Export(new DataTable("T"), path, "wrong"),
            () => new Xls().ImportToDataTable(path, 0, "wrong"),
            () => new Xlsx().Export(new DataSet(), path, "wrong"),
            () => new Xlsx().ImportToDataTable(path, "wrong"),
        })
        {
            // Each call fails with the same message before anything is written, so no file appears
            // at path.
            Assert.Equal("dll introuvable", Assert.Throws<ApplicationException>(call).Message);
        }
        Assert.False(File.Exists(path));
    }
}
