// Stand-in for Excel's interop assembly (Microsoft.Office.Interop.Excel). Excel is a host program
// that cannot run here and its interop assembly is not served, so this holds only the members that
// CommonUnit's ExcelUnit calls and hands the workbook work to NPOI. The printer is a device:
// PrintOut only prints to a file, as the sheet's displayed text.
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlSaveAsAccessMode
    {
        xlNoChange
    }

    public enum XlPaperSize
    {
        xlPaperA4 = (int)NPOI.SS.UserModel.PaperSize.A4
    }

    public class _Application
    {
        private readonly Workbooks workbooks = new Workbooks();

        public Application Application
        {
            get { return (Application)this; }
        }
        public Workbooks Workbooks
        {
            get { return workbooks; }
        }
        public Workbook ActiveWorkbook
        {
            get { return workbooks.Active; }
        }
        /// <summary>
        /// The cells of the active sheet of the active workbook.
        /// </summary>
        public Range Cells
        {
            get { return ActiveWorkbook.Sheets[ActiveWorkbook.book.ActiveSheetIndex + 1].Cells; }
        }
        public bool Visible { get; set; }

        /// <summary>
        /// Closes every open workbook without saving it.
        /// </summary>
        public void Quit()
        {
            workbooks.Close();
        }
    }

    public class Application : _Application
    {
    }

    public class Workbooks
    {
        private readonly List<Workbook> open = new List<Workbook>();

        internal Workbook Active
        {
            get { return open.Count == 0 ? null : open[open.Count - 1]; }
        }

        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
            object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            using (FileStream stream = File.OpenRead(Filename))
            {
                return Keep(new Workbook(this, WorkbookFactory.Create(stream)));
            }
        }

        /// <summary>
        /// A new workbook with one empty sheet.
        /// </summary>
        public Workbook Add(object Template)
        {
            IWorkbook book = new HSSFWorkbook();
            book.CreateSheet("Sheet1");
            return Keep(new Workbook(this, book));
        }

        public void Close()
        {
            foreach (Workbook workbook in open.ToArray())
                workbook.Close(false, Type.Missing, Type.Missing);
        }

        private Workbook Keep(Workbook workbook)
        {
            open.Add(workbook);
            return workbook;
        }

        internal void Remove(Workbook workbook)
        {
            open.Remove(workbook);
        }
    }

    public class Workbook
    {
        private readonly Workbooks owner;
        internal readonly IWorkbook book;

        internal Workbook(Workbooks owner, IWorkbook book)
        {
            this.owner = owner;
            this.book = book;
        }

        public Sheets Worksheets
        {
            get { return Sheets; }
        }
        public Sheets Sheets
        {
            get { return new Sheets(book); }
        }
        public bool Saved { get; set; }

        /// <summary>
        /// Writes the workbook to Filename, as .xlsx when the name ends so and as .xls otherwise.
        /// </summary>
        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
            object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution,
            object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
        {
            string name = (string)Filename;
            bool xlsx = name.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase);
            IWorkbook output = xlsx == (book is XSSFWorkbook) ? book : CopyValues(book, xlsx ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook());
            using (FileStream stream = File.Create(name))
            {
                output.Write(stream);
            }
            Saved = true;
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            owner.Remove(this);
            book.Close();
        }

        private static IWorkbook CopyValues(IWorkbook from, IWorkbook to)
        {
            DataFormatter formatter = new DataFormatter();
            foreach (ISheet sheet in from)
            {
                ISheet copy = to.CreateSheet(sheet.SheetName);
                foreach (IRow row in sheet)
                {
                    IRow copyRow = copy.CreateRow(row.RowNum);
                    foreach (ICell cell in row)
                    {
                        if (cell.CellType == CellType.Numeric)
                            copyRow.CreateCell(cell.ColumnIndex).SetCellValue(cell.NumericCellValue);
                        else if (cell.CellType != CellType.Blank)
                            copyRow.CreateCell(cell.ColumnIndex).SetCellValue(formatter.FormatCellValue(cell));
                    }
                }
            }
            return to;
        }
    }

    public class Sheets
    {
        private readonly IWorkbook book;

        internal Sheets(IWorkbook book)
        {
            this.book = book;
        }

        /// <summary>
        /// Sheets count from 1.
        /// </summary>
        public Worksheet this[int index]
        {
            get { return new Worksheet(book.GetSheetAt(index - 1)); }
        }
    }

    public class _Worksheet
    {
        private readonly ISheet sheet;

        internal _Worksheet(ISheet sheet)
        {
            this.sheet = sheet;
        }

        public Range Cells
        {
            get { return new Range(sheet, 1, 1, sheet.Workbook.SpreadsheetVersion.MaxRows, sheet.Workbook.SpreadsheetVersion.MaxColumns); }
        }

        /// <summary>
        /// The smallest block that holds every cell of the sheet; A1 alone when the sheet is empty.
        /// </summary>
        public Range UsedRange
        {
            get
            {
                int firstRow = -1, lastRow = -1, firstColumn = int.MaxValue, lastColumn = 0;
                foreach (IRow row in sheet)
                {
                    if (row.LastCellNum <= 0)
                        continue;
                    if (firstRow < 0)
                        firstRow = row.RowNum;
                    lastRow = row.RowNum;
                    firstColumn = Math.Min(firstColumn, row.FirstCellNum);
                    lastColumn = Math.Max(lastColumn, row.LastCellNum);
                }
                if (firstRow < 0)
                    return new Range(sheet, 1, 1, 1, 1);
                return new Range(sheet, firstRow + 1, firstColumn + 1, lastRow - firstRow + 1, lastColumn - firstColumn);
            }
        }

        public PageSetup PageSetup
        {
            get { return new PageSetup(sheet); }
        }

        public void Activate()
        {
            sheet.Workbook.SetActiveSheet(sheet.Workbook.GetSheetIndex(sheet));
        }

        /// <summary>
        /// With PrintToFile true, writes the displayed text of the used range to PrToFileName, one line a
        /// row and a tab between cells; there is no printer to send it to otherwise.
        /// </summary>
        public void PrintOut(object From, object To, object Copies, object Preview, object ActivePrinter,
            object PrintToFile, object Collate, object PrToFileName)
        {
            if (!true.Equals(PrintToFile))
                return;
            Range used = UsedRange;
            List<string> lines = new List<string>();
            for (int row = 1; row <= used.Rows.Count; row++)
            {
                List<object> texts = new List<object>();
                for (int column = 1; column <= used.Columns.Count; column++)
                    texts.Add(((Range)used[row, column]).Text);
                lines.Add(string.Join("\t", texts));
            }
            File.WriteAllLines((string)PrToFileName, lines);
        }
    }

    public class Worksheet : _Worksheet
    {
        internal Worksheet(ISheet sheet) : base(sheet)
        {
        }
    }

    public class PageSetup
    {
        private readonly ISheet sheet;

        internal PageSetup(ISheet sheet)
        {
            this.sheet = sheet;
        }

        public bool PrintGridlines
        {
            get { return sheet.IsPrintGridlines; }
            set { sheet.IsPrintGridlines = value; }
        }
        public bool CenterHorizontally
        {
            get { return sheet.HorizontallyCenter; }
            set { sheet.HorizontallyCenter = value; }
        }
        public XlPaperSize PaperSize
        {
            get { return (XlPaperSize)sheet.PrintSetup.PaperSize; }
            set { sheet.PrintSetup.PaperSize = (short)value; }
        }
    }

    /// <summary>
    /// A block of cells: its top-left cell (from 1) and how many rows and columns it spans.
    /// </summary>
    public class Range
    {
        private readonly ISheet sheet;
        private readonly int row, column, rows, columns;

        internal Range(ISheet sheet, int row, int column, int rows, int columns)
        {
            this.sheet = sheet;
            this.row = row;
            this.column = column;
            this.rows = rows;
            this.columns = columns;
        }

        /// <summary>
        /// Gets the cell at [row, column] of this block, counted from 1, as a Range; setting it
        /// stores the value in that cell.
        /// </summary>
        public object this[int row, int column]
        {
            get { return new Range(sheet, this.row + row - 1, this.column + column - 1, 1, 1); }
            set { ((Range)this[row, column]).Cell(true).SetCellValue(Convert.ToString(value)); }
        }

        public Range Cells
        {
            get { return this; }
        }
        public Range Rows
        {
            get { return new Range(sheet, row, column, rows, 1); }
        }
        public Range Columns
        {
            get { return new Range(sheet, row, column, 1, columns); }
        }
        public int Count
        {
            get { return rows * columns; }
        }

        /// <summary>
        /// The top-left cell as the sheet displays it; "" when it is empty.
        /// </summary>
        public object Text
        {
            get
            {
                ICell cell = Cell(false);
                if (cell == null)
                    return "";
                return new DataFormatter().FormatCellValue(cell, sheet.Workbook.GetCreationHelper().CreateFormulaEvaluator());
            }
        }

        /// <summary>
        /// The top-left cell's value, a DateTime for a date; null when it is empty.
        /// </summary>
        public object Value
        {
            get { return CellValue(true); }
        }

        /// <summary>
        /// As Value, but a date stays the number it is stored as.
        /// </summary>
        public object Value2
        {
            get { return CellValue(false); }
        }

        private object CellValue(bool dates)
        {
            ICell cell = Cell(false);
            if (cell == null)
                return null;
            CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.Blank:
                    return null;
                case CellType.Numeric:
                    if (dates && DateUtil.IsCellDateFormatted(cell))
                        return cell.DateCellValue;
                    return cell.NumericCellValue;
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                default:
                    return Text;
            }
        }

        private ICell Cell(bool create)
        {
            IRow sheetRow = sheet.GetRow(row - 1) ?? (create ? sheet.CreateRow(row - 1) : null);
            if (sheetRow == null)
                return null;
            return sheetRow.GetCell(column - 1) ?? (create ? sheetRow.CreateCell(column - 1) : null);
        }
    }
}
