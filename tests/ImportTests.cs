/*
 * Covers the import side. Save builds workbooks with the stub ExcelFile and writes them to
 * temporary files. SpreadsheetHelper.ImportExcelFile(path, xls, index) then reads them, where
 * index is zero-based and -1 opens a WorksheetPickerForm. The tests cover typed columns, messages
 * in the host language, and the picker. Because they change the static Globals.Langue, Dispose
 * sets it back to French after each test.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GemBox.Spreadsheet;
using MercatorApi;
using MercatorImporter;
using MercatorUi;
using Spreadsheets;
using Xunit;

public class ImportTests : IDisposable
{
    static readonly DateTime Day = new DateTime(2026, 1, 2, 3, 4, 5);

    public void Dispose()
    {
        Globals.Langue = Langue.French;
    }

    /// <summary>
    /// Each params entry is one sheet, given as rows of cell values and named Sheet0, Sheet1 and so
    /// on from the current sheet count; null cells are left unwritten.
    /// </summary>
    static string Save(bool xls, params object[][][] sheets)
    {
        ExcelFile ef = new ExcelFile();
        foreach (object[][] rows in sheets)
        {
            ExcelWorksheet ew = ef.Worksheets.Add("Sheet" + ef.Worksheets.Count);
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < rows[r].Length; c++)
                    ew.Cells[r, c].Value = rows[r][c];
        }
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + (xls ? ".xls" : ".xlsx"));
        if (xls) ef.SaveXls(path); else ef.SaveXlsx(path);
        return path;
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void SheetBecomesTypedTableUpToFirstEmptyRow(bool xls)
    {
        // Sheet 0 is a decoy, so index 1 selects the second sheet. The non-text header 5.0 ends
        // the columns, so "After" is never read. The empty row stops reading, so row "d" is left
        // out.
        string path = Save(xls, new object[][] { new object[] { "Empty" } }, new[]
        {
            new object[] { " Name ", "Qty", "When", "Mixed", 5.0, "After" },
            new object[] { "a", 1.5, Day, 3.0 },
            new object[] { "b", null, Day.AddDays(1), "word" },
            new object[] { "c", 2.0, Day, true },
            new object[0],
            new object[] { "d", 4.0, Day, 1.0 },
        });

        DataTable dt = SpreadsheetHelper.ImportExcelFile(path, xls, 1).DataTable;

        // Headers are upper-cased and trimmed at the end only: " Name " becomes " NAME".
        Assert.Equal(new[] { " NAME", "QTY", "WHEN", "MIXED" }, dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        // Qty holds 1.5, empty and 2.0, so it becomes decimal. Mixed holds 3.0, "word" and true,
        // so it falls back to string and its first value reads as "3".
        Assert.Equal(new[] { typeof(string), typeof(decimal), typeof(DateTime), typeof(string) }, dt.Columns.Cast<DataColumn>().Select(c => c.DataType));
        Assert.Equal(new object[] { "a", 1.5m, Day, "3" }, dt.Rows[0].ItemArray);
        Assert.Equal(new object[] { "b", DBNull.Value, Day.AddDays(1), "word" }, dt.Rows[1].ItemArray);
        Assert.Equal(3, dt.Rows.Count);
    }

    [Fact]
    public void ProblemsGiveMessagesInTheHostLanguage()
    {
        Globals.Langue = Langue.English;
        Assert.Equal("File cannot be found", SpreadsheetHelper.ImportExcelFile("missing.xls", true, 0).Message);
        // In sheet 0, "Nom" and "NOM " clash once upper-cased and trimmed. Sheet 1 holds only a
        // header row, which counts as too few rows.
        string path = Save(true, new[] { new object[] { "Nom", "NOM ", "X" }, new object[] { 1.0 } }, new[] { new object[] { "A" } });
        Assert.Equal("This document has not worksheet number 2", SpreadsheetHelper.ImportExcelFile(path, true, 2).Message);
        Assert.Equal("This document has not 2 rows", SpreadsheetHelper.ImportExcelFile(path, true, 1).Message);
        // The message quotes the raw header "NOM " with its trailing space.
        Assert.Equal("Duplicate column : NOM  !", SpreadsheetHelper.ImportExcelFile(path, true, 0).Message);
        Globals.Langue = Langue.French;
        Assert.Equal("Fichier introuvable", SpreadsheetHelper.ImportExcelFile("missing.xls", true, 0).Message);
        // A sheet whose first header cell is a number gives null rather than a message.
        Assert.Null(SpreadsheetHelper.ImportExcelFile(Save(false, new[] { new object[] { 1.0, "A" }, new object[] { 2.0, "B" } }), false, 0));
    }

    /// <summary>Answers the next picker that opens, from the message loop of its ShowDialog.</summary>
    static void Answer(Action<WorksheetPickerForm> answer)
    {
        // A WinForms timer ticks only through a message loop, so the picker's own modal ShowDialog
        // loop runs it. It checks every 100 ms until the picker is visible, then disposes itself
        // so it answers once.
        Timer timer = new Timer { Interval = 100 };
        timer.Tick += (sender, e) =>
        {
            WorksheetPickerForm form = Application.OpenForms.OfType<WorksheetPickerForm>().FirstOrDefault();
            if (form == null || !form.Visible) return;
            timer.Dispose();
            answer(form);
        };
        timer.Start();
    }

    [Fact]
    public void PickerGivesTheSheetChosenAndCancelGivesNull()
    {
        Globals.Langue = Langue.English;
        object[][] sheet = { new object[] { "N" }, new object[] { 1.0 } };
        string path = Save(false, sheet, new[] { new object[] { "N" }, new object[] { 2.0 } }, sheet);
        string[] names = null, texts = null;
        int selected = -1;
        Answer(form =>
        {
            names = form.WorksheetList.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
            selected = form.WorksheetList.SelectedIndices[0];
            texts = new[] { form.TitlePanel.Text, form.CancelButton.Text };
            // Accepting with nothing selected does not end the choice: a picker is shown again,
            // and the second answer picks Sheet1, whose value 2 is what the import returns.
            form.WorksheetList.Items[0].Selected = false;
            form.AcceptButton.PerformClick();
            Answer(again => { again.WorksheetList.Items[1].Selected = true; again.AcceptButton.PerformClick(); });
        });

        Assert.Equal(2m, SpreadsheetHelper.ImportExcelFile(path, false, -1).DataTable.Rows[0][0]);
        Assert.Equal(new[] { "Sheet0", "Sheet1", "Sheet2" }, names);
        Assert.Equal(0, selected);
        Assert.Equal(new[] { "List of Worksheets:", "Cancel" }, texts);

        WorksheetPickerForm cancelled = null;
        // Cancelling makes the import return null and leaves the picker's SelectedIndex at -1.
        Answer(form => { cancelled = form; form.CancelButton.PerformClick(); });
        Assert.Null(SpreadsheetHelper.ImportExcelFile(path, false, -1));
        Assert.Equal(-1, cancelled.SelectedIndex);
    }
}
