// Stand-in for the host program's assemblies (MercatorApi, MercatorUi, MercatorExporter, MercatorImporter),
// which no registry serves. The host is not rebuilt: only the members that the plug-in calls are here.
using System;
using System.Data;
using System.Drawing;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using DevComponents.DotNetBar;

namespace MercatorApi
{
    /// <summary>The user's language, in the order of _Divers.Iif_langue's texts.</summary>
    public enum Langue { French, English, Spanish }

    public static class Api
    {
        /// <summary>The SHA-1 of text's UTF-8 bytes, in lower-case hex.</summary>
        public static string Xsha1(string text)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                return BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
            }
        }

        public static T Iif<T>(bool condition, T whenTrue, T whenFalse)
        {
            return condition ? whenTrue : whenFalse;
        }

        /// <summary>A copy of dt without its byte[] columns.</summary>
        public static DataTable DataTableRemoveBytes(DataTable dt)
        {
            DataTable copy = dt.Copy();
            foreach (DataColumn dc in dt.Columns)
            {
                if (dc.DataType == typeof(byte[]))
                {
                    copy.Columns.Remove(dc.ColumnName);
                }
            }
            return copy;
        }

        /// <summary>A copy of dt whose columns of type from are of type to, with their values converted.</summary>
        public static DataTable DataTableChangeColumnType(DataTable dt, Type from, Type to)
        {
            DataTable copy = dt.Clone();
            foreach (DataColumn dc in copy.Columns)
            {
                if (dc.DataType == from)
                {
                    dc.DataType = to;
                }
            }
            foreach (DataRow dr in dt.Rows)
            {
                copy.Rows.Add(Array.ConvertAll(dr.ItemArray, v => v.GetType() != from ? v : to == typeof(string) ? v.ToString() : Convert.ChangeType(v, to)));
            }
            return copy;
        }

        public static int DataTableColumnIndex(DataTable dt, string columnName)
        {
            return dt.Columns.IndexOf(columnName);
        }

        /// <summary>Whether t is an integer, floating or decimal type.</summary>
        public static bool TypeIsNumeric(Type t)
        {
            TypeCode code = Type.GetTypeCode(t);
            return !t.IsEnum && code >= TypeCode.SByte && code <= TypeCode.Decimal;
        }

        /// <summary>The part of text for langue; text holds the three languages separated by '|'.</summary>
        public static string Iif_langue(Langue langue, string text)
        {
            return text.Split('|')[(int)langue];
        }
    }
}

namespace MercatorUi
{
    using MercatorApi;

    public static class Globals
    {
        public static Langue Langue;
        /// <summary>The host's main window, owner of its dialogs; null when there is none.</summary>
        public static Form iw;
    }

    public static class _Divers
    {
        public static string Iif_langue(Langue langue, string french, string english, string spanish)
        {
            return new[] { french, english, spanish }[(int)langue];
        }

        public static Image GetSystemImageQuestion()
        {
            return SystemIcons.Question.ToBitmap();
        }

        public static void ChangeForeColor(Control control)
        {
            control.ForeColor = SystemColors.ControlText;
        }
    }

    public static class Resources
    {
        public const string BoutonCancel = "Annuler|Cancel|Cancelar";
    }
}

namespace MercatorUi._BaseClasses
{
    public class BaseForm2007 : Form
    {
    }

    public class MercatorListViewEx : ListView
    {
        public ElementStyle Border { get; } = new ElementStyle();
        public Button ButtonOkToDisable { get; set; }
    }
}

namespace MercatorExporter
{
    public static class Exporter
    {
        /// <summary>The host's break marker.</summary>
        public const string RuptureChar = "\u00A4";
    }

    public interface IXlsxExporter
    {
        bool Export(DataTable dt, string fileName, string sha1);
        bool Export(DataSet ds, string fileName, string sha1);
    }
}

namespace MercatorImporter
{
    public class ImporterResults
    {
        public ImporterResults(string message, DataTable dataTable)
        {
            Message = message;
            DataTable = dataTable;
        }

        public string Message { get; }
        public DataTable DataTable { get; }
    }

    public interface IXlsxImporter
    {
        ImporterResults ImportToDataTable(string fileName, string sha1);
        ImporterResults ImportToDataTable(string fileName, int numWorksheet, string sha1);
    }
}
