// Does the host program's part, which no registry serves, for trying the plug-in here. Like the tests, it begins
// behind the sha1 check: it calls SpreadsheetHelper as Xls and Xlsx do once the check has passed.
using System;
using System.Data;
using System.IO;
using GemBox.Spreadsheet;
using MercatorImporter;
using Spreadsheets;

/// <summary>
/// Runs a command-line driver that either turns an XML-serialized DataSet into a spreadsheet file
/// or reads a spreadsheet and prints its columns and rows. Export builds an ExcelFile with
/// SpreadsheetHelper and saves it in the format chosen by IsXls; import passes the same format flag
/// to SpreadsheetHelper.ImportExcelFile. Both commands return 0, and bad arguments return 2.
/// </summary>
static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        if (args.Length == 3 && args[0] == "export")
        {
            DataSet ds = new DataSet();
            ds.ReadXml(args[1]);
            // Exactly one table goes through ConvertDataTable; zero or several tables go through
            // ConvertDataSet.
            ExcelFile ef = ds.Tables.Count == 1 ? SpreadsheetHelper.ConvertDataTable(ds.Tables[0]) : SpreadsheetHelper.ConvertDataSet(ds);
            // Any other extension, including none, saves as xlsx.
            if (IsXls(args[2])) ef.SaveXls(args[2]); else ef.SaveXlsx(args[2]);
            Console.WriteLine(File.Exists(args[2]) ? args[2] + " exists" : args[2] + " was not written");
            return 0;
        }
        if ((args.Length == 2 || args.Length == 3) && args[0] == "import")
        {
            // When N is absent, -1 is passed; a non-numeric N makes int.Parse throw.
            ImporterResults results = SpreadsheetHelper.ImportExcelFile(args[1], IsXls(args[1]), args.Length == 3 ? int.Parse(args[2]) : -1);
            if (results == null)
            {
                Console.WriteLine("Nothing was imported.");
            }
            else if (results.Message != "")
            {
                Console.WriteLine(results.Message);
            }
            else
            {
                foreach (DataColumn dc in results.DataTable.Columns) Console.WriteLine(dc.ColumnName + ": " + dc.DataType.Name);
                foreach (DataRow dr in results.DataTable.Rows) Console.WriteLine(string.Join(" | ", dr.ItemArray));
            }
            return 0;
        }
        Console.Error.WriteLine("usage: Example.exe export IN.xml OUT.xls|OUT.xlsx\n       Example.exe import IN.xls|IN.xlsx [N]");
        return 2;
    }

    static bool IsXls(string fileName)
    {
        // The comparison ignores case, so "A.XLS" counts as xls but "a.xlsx" does not.
        return Path.GetExtension(fileName).Equals(".xls", StringComparison.OrdinalIgnoreCase);
    }
}
