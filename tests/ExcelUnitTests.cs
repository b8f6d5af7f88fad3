/*
 * Tests ExcelUnit end to end: exporting a DataTable under a header row to a temporary .XLS,
 * reading it back, mapping a plain class onto columns and titles by attribute, and printing a
 * workbook to a text file. Export is the shared setup, and each test deletes the files it makes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using CommonUnit.Base;
using Xunit;

namespace CommonUnit.Tests
{
    public class ExcelUnitTests
    {
        /// <summary>
        /// Name and Price carry titles, Secret is left out by NoExcelMap, and Note, which has no
        /// attribute, still becomes a column but gets no title.
        /// </summary>
        private class Goods
        {
            [ExcelColumnName("名称")]
            public string Name { get; set; }
            [ExcelColumnName("价格")]
            public string Price { get; set; }
            [NoExcelMap]
            public string Secret { get; set; }
            public string Note { get; set; }
        }

        private static readonly List<string> header = new List<string> { "A", "B" };

        private static string TempName()
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        }

        private static string Export()
        {
            var table = new DataTable();
            table.Columns.Add("a");
            table.Columns.Add("b");
            table.Rows.Add("1", "x");
            table.Rows.Add("2", "");
            string name = TempName();
            ExcelUnit.doExport(name, header, table);
            // doExport adds ".XLS" to the name it is given.
            return name + ".XLS";
        }

        [Fact]
        public void ExportedTableReadsBackWithBlankCellsAsDBNull()
        {
            string file = Export();
            DataTable back = ExcelUnit.formatExcelToDataTable(file, 0);
            File.Delete(file);

            // Reading back puts the header as the first row and names the columns col_1, col_2 and
            // so on.
            Assert.Equal(new[] { "col_1", "col_2" }, back.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(3, back.Rows.Count);
            Assert.Equal(new object[] { "A", "B" }, back.Rows[0].ItemArray);
            Assert.Equal(new object[] { "1", "x" }, back.Rows[1].ItemArray);
            // The empty string that was exported comes back as DBNull.
            Assert.Equal(new object[] { "2", DBNull.Value }, back.Rows[2].ItemArray);
            // By now the file is deleted, so reading it fails with an IOException subtype.
            Assert.ThrowsAny<IOException>(() => ExcelUnit.formatExcelToDataTable(file, 0));
        }

        [Fact]
        public void HeaderOnlyExportHoldsOneRow()
        {
            string name = TempName();
            // A null table exports the header row alone.
            ExcelUnit.doExportA(name, header, null);
            DataTable back = ExcelUnit.formatExcelToDataTable(name + ".XLS", 0);
            File.Delete(name + ".XLS");

            Assert.Equal(new object[] { "A", "B" }, back.Rows.Cast<DataRow>().Single().ItemArray);
        }

        [Fact]
        public void ObjectsBecomeColumnsRowsAndTitles()
        {
            var table = new DataTable();
            var goods = new Goods { Name = "pen", Price = "2", Secret = "s" };
            ExcelUnit.formatColumns(table, goods);
            ExcelUnit.formatRowInfo(table, goods);

            Assert.Equal(new[] { "Name", "Price", "Note" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // Note was never set and comes out as "" rather than DBNull.
            Assert.Equal(new object[] { "pen", "2", "" }, table.Rows[0].ItemArray);
            Assert.Equal(new[] { "名称", "价格" }, ExcelUnit.GenerateColumnTitle(typeof(Goods)));
        }

        [Fact]
        public void PrintToFileWritesTheFirstSheetBesideTheWorkbookAndLeavesOtherExcelsRunning()
        {
            // The printed output is expected beside the workbook, under the same name with a .prn
            // extension.
            string file = Export(), printed = Path.ChangeExtension(file, ".prn"), excel = Path.Combine(TempName(), "EXCEL");
            Directory.CreateDirectory(Path.GetDirectoryName(excel));
            // A copy of sleep named EXCEL gives an unrelated running process with that name, which
            // PrintToFile must leave alone.
            File.Copy("/bin/sleep", excel);
            Process other = Process.Start(excel, "30");
            ExcelUnit.PrintToFile(file);
            File.Delete(file);

            // If the process is still running after 500 ms, PrintToFile did not stop it.
            Assert.False(other.WaitForExit(500));
            other.Kill();
            Directory.Delete(Path.GetDirectoryName(excel), true);
            // Rows are separated by tabs, and the empty cell leaves a trailing tab.
            Assert.Equal(new[] { "A\tB", "1\tx", "2\t" }, File.ReadAllLines(printed));
            File.Delete(printed);
        }
    }
}
