// Stand-in for Microsoft.Office.Interop.Excel, with only the members the program calls.
// Workbooks are read with NPOI (.xls and .xlsx). Value2 gives what Excel gives: a 1-based
// object[,], numbers and dates as double, text as string, booleans as bool, empty cells as null.
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using NPOI.SS.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Answers from an NPOI copy of the workbook that Open reads once. Unlike Excel, the
    /// Application switches only store what is set and change nothing, and Close ignores
    /// SaveChanges and Filename.
    /// </summary>
    public enum XlPlatform
    {
        xlMacintosh = 1,
        xlWindows = 2,
        xlMSDOS = 3
    }

    [Guid("00024500-0000-0000-C000-000000000046")]
    public class Application
    {
        public bool ScreenUpdating { get; set; }
        public bool EnableEvents { get; set; }
        public bool Interactive { get; set; }
        public Workbooks Workbooks { get; private set; }

        public Application()
        {
            Workbooks = new Workbooks();
        }

        /// <summary>
        /// Empty in this stub, whereas Excel's Quit shuts the application down.
        /// </summary>
        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
            object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            // Only Filename counts here: ReadOnly, Password and the other arguments are ignored,
            // while Excel applies them.
            using (FileStream fs = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return new Workbook(WorkbookFactory.Create(fs));
        }
    }

    public class Workbook
    {
        private readonly IWorkbook m_book;

        internal Workbook(IWorkbook book)
        {
            m_book = book;
        }

        public Sheets Worksheets
        {
            get { return new Sheets(m_book); }
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            m_book.Close();
        }
    }

    public class Sheets : IEnumerable
    {
        private readonly IWorkbook m_book;

        internal Sheets(IWorkbook book)
        {
            m_book = book;
        }

        public int Count
        {
            get { return m_book.NumberOfSheets; }
        }

        // 1-based, as in Excel
        public object this[object index]
        {
            // Only a number works here. Excel also takes a sheet name, which makes Convert.ToInt32
            // throw in this stub.
            get { return new Worksheet(m_book.GetSheetAt(Convert.ToInt32(index) - 1)); }
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 1; i <= Count; i++)
                yield return this[i];
        }
    }

    public class Worksheet
    {
        internal readonly ISheet m_sheet;

        internal Worksheet(ISheet sheet)
        {
            m_sheet = sheet;
        }

        public string Name
        {
            get { return m_sheet.SheetName; }
        }

        public Range Cells
        {
            get { return new Range(this, 1, 1, 1048576, 16384); }
        }

        /// <summary>The range from A1 to the last row and column that hold a cell.</summary>
        public Range UsedRange
        {
            // Always starts at A1 and counts only cells that hold a value. Excel's used range
            // starts at the first used cell and also covers cells that are only formatted.
            get
            {
                int lastRow = 0, lastCol = 0;
                for (int r = 0; r <= m_sheet.LastRowNum; r++)
                {
                    IRow row = m_sheet.GetRow(r);
                    if (row == null || row.LastCellNum <= 0)
                        continue;
                    for (int c = row.LastCellNum - 1; c >= 0; c--)
                    {
                        if (Range.ValueOf(row.GetCell(c)) != null)
                        {
                            lastRow = r + 1;
                            lastCol = Math.Max(lastCol, c + 1);
                            break;
                        }
                    }
                }
                return new Range(this, 1, 1, Math.Max(lastRow, 1), Math.Max(lastCol, 1));
            }
        }

        public Range get_Range(object Cell1, object Cell2)
        {
            Range first = (Range)Cell1, last = (Range)Cell2;
            return new Range(this, first.Row, first.Column, last.Row + last.RowCount - 1, last.Column + last.ColumnCount - 1);
        }
    }

    public class Range
    {
        private readonly Worksheet m_sheet;
        private readonly int m_firstRow, m_firstCol, m_lastRow, m_lastCol;

        internal Range(Worksheet sheet, int firstRow, int firstCol, int lastRow, int lastCol)
        {
            m_sheet = sheet;
            m_firstRow = firstRow;
            m_firstCol = firstCol;
            m_lastRow = lastRow;
            m_lastCol = lastCol;
        }

        public int Row
        {
            get { return m_firstRow; }
        }

        public int Column
        {
            get { return m_firstCol; }
        }

        internal int RowCount
        {
            get { return m_lastRow - m_firstRow + 1; }
        }

        internal int ColumnCount
        {
            get { return m_lastCol - m_firstCol + 1; }
        }

        public Range Cells
        {
            get { return this; }
        }

        /// <summary>Rows.Count is the number of rows.</summary>
        public RangeCount Rows
        {
            get { return new RangeCount(RowCount); }
        }

        /// <summary>Columns.Count is the number of columns.</summary>
        public RangeCount Columns
        {
            get { return new RangeCount(ColumnCount); }
        }

        // the single cell at the 1-based row and column of this range
        public object this[object row, object column]
        {
            get
            {
                int r = m_firstRow + Convert.ToInt32(row) - 1, c = m_firstCol + Convert.ToInt32(column) - 1;
                return new Range(m_sheet, r, c, r, c);
            }
        }

        public object Value2
        {
            get
            {
                if (RowCount == 1 && ColumnCount == 1)
                    return ValueOf(CellAt(m_firstRow, m_firstCol));
                Array values = Array.CreateInstance(typeof(object), new int[] { RowCount, ColumnCount }, new int[] { 1, 1 });
                for (int r = 0; r < RowCount; r++)
                    for (int c = 0; c < ColumnCount; c++)
                        values.SetValue(ValueOf(CellAt(m_firstRow + r, m_firstCol + c)), r + 1, c + 1);
                return values;
            }
        }

        private ICell CellAt(int row, int column)
        {
            IRow r = m_sheet.m_sheet.GetRow(row - 1);
            return r == null ? null : r.GetCell(column - 1);
        }

        internal static object ValueOf(ICell cell)
        {
            if (cell == null)
                return null;
            CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.Numeric:
                    return cell.NumericCellValue;
                case CellType.String:
                    string s = cell.StringCellValue;
                    return s.Length == 0 ? null : s;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                case CellType.Error:
                    return (int)cell.ErrorCellValue;
                default:
                    return null;
            }
        }
    }

    public class RangeCount
    {
        public int Count { get; private set; }

        internal RangeCount(int count)
        {
            Count = count;
        }
    }
}
