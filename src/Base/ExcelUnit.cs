/*
 * Moves data between Excel workbooks and DataTables through Excel COM interop, and prints a
 * worksheet to a file. Read and formatExcelToDataTable each start a hidden Excel instance, open a
 * workbook, copy only its first worksheet into a DataTable of string columns, and close the
 * workbook and quit Excel in finally. doExportA and doExport go the other way, writing a title row
 * and optional data rows into a new workbook saved with an .XLS suffix. formatColumns must run
 * before formatRowInfo on the same table, because rows are filled by property-named columns.
 * PrintToFile records times around creating its Application so KillExcelProcess can end that
 * process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Reflection;
using Excel = Microsoft.Office.Interop.Excel;
using System.Diagnostics;

namespace CommonUnit.Base
{
    /// <summary>
    /// Static helpers with no shared state; each method that drives Excel creates and quits its own
    /// Application instance.
    /// </summary>
    public class ExcelUnit
    {
        /// <summary>   
        /// 若已知的Sheet只有一个，这种方法比较稳当
        /// </summary>   
        /// <param name="excelFilePath">Excel文件物理路径</param>   
        /// <returns>返回一个 DataTable </returns>   
        public static DataTable Read(string excelFilePath)
        {
            Excel.Application excelApp = new Excel.Application();
            Excel.Sheets worksheets; //当前Excel中所有Sheet   
            Excel.Workbook wb = null;
            // Missing.Value leaves each optional COM parameter of Open and Close at Excel's
            // default.
            object missing = System.Reflection.Missing.Value;
            DataTable datatable = new DataTable();

            try
            {
                if (excelApp == null)
                {
                    return null;
                }

                wb = excelApp.Workbooks.Open(excelFilePath, missing,
                    missing, missing, missing, missing, missing, missing,
                    missing, missing, missing, missing, missing, missing, missing);

                worksheets = wb.Worksheets;

                // Worksheets are 1-based, so index 1 is the first sheet; any other sheets are
                // never read.
                Excel.Worksheet worksheet = (Excel.Worksheet)worksheets[1];
                if (worksheet == null)
                    return null;

                // The row count is taken once from UsedRange before the loops and bounds the data
                // loop below.
                int rowCount = worksheet.UsedRange.Rows.Count;

                int columnIndex = 1;
                Excel.Range cell = (Excel.Range)worksheet.Cells[1, 1];
                
                // Titles are read left to right from A1 until the first cell whose displayed text
                // trims to empty; titles in A1:C1 with D1 blank give three columns and a title
                // after the gap is ignored, and an empty A1 gives a table with no columns. Two
                // equal titles make Columns.Add throw, which the catch turns into a null result.
                while (cell.Text.ToString().Trim() != "")
                {
                    DataColumn dc = new DataColumn();
                    dc.DataType = System.Type.GetType("System.String");
                    dc.ColumnName = cell.Text.ToString().Trim();
                    datatable.Columns.Add(dc);
                    cell = (Excel.Range)worksheet.Cells[1, ++columnIndex];

                }
            
                // Row 1 holds the titles, so data starts at row 2 and runs to the last row of
                // UsedRange; cells right of the last title are not read.
                for (int rowIndex = 2; rowIndex <= rowCount; rowIndex++)
                {
                    System.Data.DataRow dr = datatable.NewRow();
                    for (int cellIndex = 1; cellIndex <= datatable.Columns.Count; cellIndex++)
                    {
                        cell = (Excel.Range)worksheet.Cells[rowIndex, cellIndex];
                        // A null Value2 means an empty cell and gives ""; otherwise Text gives the
                        // value as Excel displays it, so numbers and dates keep their cell format.
                        string s = ( cell.Value2 == null) ? "" : cell.Text.ToString();
                        dr[cellIndex - 1] = s;
                    }
                   datatable.Rows.Add(dr);
                }
                return datatable;
            }
            catch
            {
                // Any failure, such as a file that will not open, returns null instead of
                // throwing; finally still runs.
                return null;
            }
            finally
            {
                if (wb != null)
                {
                    // Closing with false discards changes, then the COM reference is released so
                    // the Excel process is not held open by this wrapper.
                    wb.Close(false, missing, missing);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wb);
                    wb = null;
                }

                // Closes any remaining workbooks of this instance before Quit.
                excelApp.Workbooks.Close();
                excelApp.Quit();

                System.Runtime.InteropServices.Marshal.ReleaseComObject(excelApp);
                excelApp = null;
                // Collecting and waiting for finalizers frees remaining runtime-callable wrappers,
                // such as the Range objects from the loops, which still reference Excel.
                GC.Collect();
                GC.WaitForPendingFinalizers();

            }

        }


        /// <summary>
        /// 把表头导出到Excel
        /// </summary>
        /// <param name="strExcelFileName"></param>
        /// <param name="list_header"></param>
        /// <param name="list_objs"></param>
        public static void doExportA(string strExcelFileName, List<string> list_header, List<object> list_objs)
        {
            Excel.Application excel = new Excel.Application();
            excel.Application.Workbooks.Add(true);
            int rowIndex = 1;
            int colIndex = 0;

            //写入Header
            foreach (var item  in list_header)
            {
                colIndex++;
                // Titles fill row 1 from column A, one cell per list item in list order.
                excel.Cells[rowIndex, colIndex] = item;
            }
            excel.Visible = false;
            // The suffix is appended to the given name, so "report" is saved as "report.XLS".
            excel.ActiveWorkbook.SaveAs(strExcelFileName + ".XLS", Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            excel.Quit();
            excel = null;
            GC.Collect();
        }

        public static void doExport(string strExcelFileName, List<string> list_header, DataTable dt)
        {
            Excel.Application excel = new Excel.Application();
            excel.Application.Workbooks.Add(true);
            int rowIndex = 1;
            int colIndex = 0;

            //写入Header
            foreach (var item in list_header)
            {
                colIndex++;
                excel.Cells[rowIndex, colIndex] = item;
            }

            // Data rows start at row 2, and DataTable column i goes to Excel column i+1 whatever
            // the title count, so a three-column table under two titles leaves its third column
            // untitled.
            int ColumnCount = dt.Columns.Count;
            foreach (System.Data.DataRow row in dt.Rows)
            {
                rowIndex++;
                colIndex = 0;
                for (int i = 0; i < ColumnCount; i++)
                {
                    colIndex++;
                    // Each value is written as its ToString text; DBNull gives an empty string.
                    // Every cell is a separate COM call.
                    excel.Cells[rowIndex, colIndex] = row[i].ToString();
                }
            }
            excel.Visible = false;
            excel.ActiveWorkbook.SaveAs(strExcelFileName + ".XLS", Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            excel.ActiveWorkbook.Close(Type.Missing, Type.Missing, Type.Missing);
            excel.Quit();

            excel = null;
            GC.Collect();
        }
        /// <summary>
        /// 用反射，依据object属性创建DataTable的列
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="obj"></param>
        public static void formatColumns(DataTable dt, object obj)
        {
            // Adds one string column per public property, named after the property; properties
            // carrying NoExcelMap are left out. Calling it twice for the same table throws on the
            // duplicate column names.
            PropertyInfo[] propertyInfos = obj.GetType().GetProperties();
            var query =
                from c in propertyInfos
                where c.GetCustomAttributes(typeof(NoExcelMap), false).Count() == 0 
                select c;

            foreach (var cProperty in query)
            {
                dt.Columns.Add(cProperty.Name);
            }
        }

        /// <summary>
        /// 依据object属性格式化Datatable的行数据
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="obj"></param>
        public static void formatRowInfo(DataTable dt, object obj)
        {
            PropertyInfo[] propertyInfos = obj.GetType().GetProperties();
            var query =
                from c in propertyInfos
                where c.GetCustomAttributes(typeof(NoExcelMap), false).Count() == 0
                select c;
            List<PropertyInfo> list = new List<PropertyInfo>();

            foreach (var item in query)
            {
                list.Add(item);
            }      

            // Adds exactly one row per call, filled from the same filtered property list
            // formatColumns uses.
            System.Data.DataRow dr = dt.NewRow();
            foreach (PropertyInfo p in list)
            {
                try
                {
                    // A null property value makes ToString throw and the catch stores "". A
                    // property with no matching column throws inside the try and again in the
                    // catch, so that exception reaches the caller.
                    dr[p.Name] = p.GetValue(obj, null).ToString();
                }
                catch (Exception )
                {
                    dr[p.Name] = "";
                }
            }
            dt.Rows.Add(dr);

        }

     

        /// <summary>
        /// 不需要区分Excel文件格式版本(老的xls格式，当前的xlsx)，把Excel的所有数据存在一张表
        /// 在Sheet.Count只有1个的情况下可用，UsedRange是关键
        /// </summary>
        /// <param name="excelFileName"></param>
        /// <param name="columnsCount"></param>
        /// <returns></returns>
        public static DataTable formatExcelToDataTable(string excelFileName, int columnsCount)
        {
            DataTable dataTable = new DataTable();
            Excel.Application excelApp = new Excel.Application();

            Excel.Workbook workbook = null;
            int rowIndex = 0;
            try
            {
                // The second and third arguments are 0 for UpdateLinks and true for ReadOnly, so
                // links are not refreshed and the file cannot be changed by this call.
                workbook = excelApp.Workbooks.Open(excelFileName, 0, true, Type.Missing, Type.Missing
                              , Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                Excel.Worksheet worksheet = workbook.Sheets[1];
                Excel.Range activeRange = worksheet.UsedRange;
                // Columns are named col_1 to col_N from UsedRange width, and every UsedRange row
                // becomes a data row; no row is treated as titles.
                int columnCount = activeRange.Columns.Count;

                for (int colIndex = 1; colIndex <= columnCount; colIndex++)
                {
                    dataTable.Columns.Add("col_" + colIndex.ToString());
                }
                for (rowIndex = 1; rowIndex <= activeRange.Rows.Count; rowIndex++)
                {
                    DataRow dataRow = dataTable.NewRow();
                    for (int colIndex = 1; colIndex <= columnCount; colIndex++)
                    {
                        // Cells are indexed relative to UsedRange, so if the used area starts at
                        // B3, col_1 holds column B and the first row comes from row 3. Empty cells
                        // are left unset and read back as DBNull.
                        if ((activeRange.Cells[rowIndex, colIndex] as Excel.Range).Value == null)
                        {
                        }
                        else
                        {
                            var item = Convert.ToString((activeRange.Cells[rowIndex, colIndex] as Excel.Range).Value).Trim();
                            // When StringHelper.IsNullOrEmpty accepts the trimmed text, the cell
                            // is left unset like an empty one.
                            if (StringHelper.IsNullOrEmpty(item))
                                continue;

                            dataRow[colIndex - 1] = item;
                        }
                    }

                    dataTable.Rows.Add(dataRow);
                }

            }
            catch (Exception ex)
            {

                // Failures reach the caller here, unlike Read, and finally still closes the
                // workbook and quits Excel.
                throw ex;
            }
            finally
            {
                if (workbook != null)
                    workbook.Close(false, Type.Missing, Type.Missing);
                excelApp.Quit();
            }

            return dataTable;

        }



        /// <summary>
        /// 利用[ExcelColumnName]特性生成列名
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static List<string> GenerateColumnTitle(System.Type type)
        {
            var list = new List<string>();
            // One title is added per property carrying ExcelColumnName, taken from the first such
            // attribute's Describe value, in the order GetProperties returns them; other
            // properties are skipped.
            PropertyInfo[] properties = type.GetProperties();
            foreach (PropertyInfo cProperty in properties)
            {

                object[] attrString = cProperty.GetCustomAttributes(typeof(ExcelColumnName), false);
                if (attrString.Count() < 1)
                {
                    continue;
                }
                list.Add(((ExcelColumnName)attrString[0]).Describe);
            }

            return list;
        }

      
        /// <summary>
        /// 打印文件确保Excel版本10.0以上
        /// </summary>
       /// <param name="file"></param>
        public static void PrintToFile(string file)
        {
            try
            {
                // The two timestamps bracket the Application constructor and give the start-time
                // window KillExcelProcess later matches.
                DateTime beforeTime = DateTime.Now;
                // 创建 Application 对象 
                Excel.Application app = new Excel.Application();
                DateTime afterTime = DateTime.Now;
                // 取得Application 对象所有的Workbook 
                Excel.Sheets worksheets;
                Excel.Workbook wb = null;

                object missing = System.Reflection.Missing.Value;

                wb = app.Workbooks.Open(file,
                            missing, missing, missing, missing, missing,
                            missing, missing, missing, missing, missing, missing,
                            missing, missing, missing);

                worksheets = wb.Worksheets;
                Excel._Worksheet worksheet = (Excel._Worksheet)worksheets[1];
                // 打印用到的函数如下：
                worksheet.Activate();
                // Page setup turns off gridlines, centres the sheet horizontally and uses A4
                // paper.
                worksheet.PageSetup.PrintGridlines = false;
                worksheet.PageSetup.CenterHorizontally = true;
                worksheet.PageSetup.PaperSize = Excel.XlPaperSize.xlPaperA4;
                // The sixth to eighth arguments turn on print-to-file and collation and give the
                // output file, the workbook's name with .prn, so the sheet is not sent straight to
                // a printer.
                worksheet.PrintOut(Type.Missing, Type.Missing, Type.Missing, false, Type.Missing, true, true, System.IO.Path.ChangeExtension(file, ".prn"));

                // Marking the workbook saved lets Close discard the page setup changes without
                // prompting.
                wb.Saved = true;

                app.Workbooks.Close();
                app.Visible = false;
                app.Quit();
                // Ends the started instance by process even if Quit leaves it running.
                KillExcelProcess(beforeTime, afterTime);//杀掉进程
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 杀死当前Excel进程
        /// </summary>
        private static void KillExcelProcess(DateTime beforeTime, DateTime afterTime)
        {

            // Only a process named EXCEL that started while this program created its Application
            // is killed, so instances the user opened keep running.
            Process[] processes = Process.GetProcessesByName("EXCEL");
            foreach (Process process in processes)
            {
                DateTime startTime = process.StartTime;
                // Both bounds are inclusive, so a process started exactly at either timestamp is
                // also killed.
                if (startTime >= beforeTime && startTime <= afterTime)
                    process.Kill();
            }
        }
    }
}
