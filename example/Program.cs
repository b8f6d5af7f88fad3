/*
 * Runs a console walk through the library: it nests a flat list of departments into a tree and
 * prints it as JSON, makes three IDs in a row with each call starting from the last one, exports a
 * two-row table to an Excel file and reads it back, and then writes a log entry. Only the ID loop
 * and the Excel read depend on the step just before them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.Script.Serialization;
using CommonUnit;
using CommonUnit.Base;
using CommonUnit.IDGenerator;

namespace CommonUnit.Example
{
    class Program
    {
        static void Main()
        {
            var items = new List<CommonTreeData>
            {
                new CommonTreeData("1", "总部", "0", false, null),
                new CommonTreeData("2", "销售部", "1", false, null),
                new CommonTreeData("3", "财务部", "1", false, null)
            };
            // The root entry's parentid is "0", so "0" is passed as the top parent, and id "3"
            // goes in the checked list.
            var tree = TreeDataBuilder.SimpleTree(items, "0", new List<string> { "3" });
            Console.WriteLine("tree: " + new JavaScriptSerializer().Serialize(tree));

            IIDGenerator generator = new SampleIDGenerator();
            var parm = new IDGenerateParm { IDLength = 6 };
            for (int i = 0; i < 3; i++)
            {
                // Feeding each result back as BaseValue makes the next call continue from it: an
                // unset base defaults to "0", so this prints 000001, 000002 and 000003.
                parm.BaseValue = generator.GeneratNewID(parm);
                Console.WriteLine("id: " + parm.BaseValue);
            }

            var table = new DataTable();
            table.Columns.Add("name");
            table.Columns.Add("qty");
            table.Rows.Add("苹果", "3");
            table.Rows.Add("梨", "5");
            // doExport takes the name without an extension and adds ".XLS" itself, which is why
            // the read below opens "example.XLS".
            ExcelUnit.doExport("example", new List<string> { "名称", "数量" }, table);
            DataTable back = ExcelUnit.formatExcelToDataTable("example.XLS", 2);
            foreach (DataRow row in back.Rows)
                Console.WriteLine("row from example.XLS: " + string.Join(" | ", row.ItemArray));

            LogWriter.writestr("example", "exported and read back " + back.Rows.Count + " rows");
            // The log goes to the folder named by the LogSite app setting, under the name given to
            // writestr plus ".txt".
            Console.WriteLine("logged to " + ConfigUtil.AppKeyValue("LogSite") + "/example.txt");
        }
    }
}
