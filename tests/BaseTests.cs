/*
 * xUnit tests that pin down the small helpers in CommonUnit.Base: the sample ID generator, the
 * date-range and Unix-stamp helpers, the log writer, text saving, JSON round trips, script
 * snippets and a descending comparer for number strings. The log test expects the LogSite setting
 * to be "." and writes into the working directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CommonUnit.Base;
using CommonUnit.IDGenerator;
using Xunit;

namespace CommonUnit.Tests
{
    public class BaseTests
    {
        private static readonly IIDGenerator generator = new SampleIDGenerator();

        [Fact]
        public void SampleIDGeneratorGivesTheNextZeroPaddedID()
        {
            // 41 plus one is 42, padded on the left with zeros to five characters.
            Assert.Equal("00042", generator.GeneratNewID(new IDGenerateParm { BaseValue = "41", IDLength = 5 }));
            // 99999 plus one has six digits, so IDLength only sets a minimum width and the ID
            // grows past it instead of being cut.
            Assert.Equal("100000", generator.GeneratNewID(new IDGenerateParm { BaseValue = "99999", IDLength = 5 }));
        }

        [Fact]
        public void SampleIDGeneratorFillsDefaultsAndRefusesNonNumbers()
        {
            // An empty parm gets its defaults written back into it (BaseValue "0", IDLength 5),
            // which is why the first ID is "00001".
            var parm = new IDGenerateParm();
            Assert.Equal("00001", generator.GeneratNewID(parm));
            Assert.Equal("0", parm.BaseValue);
            Assert.Equal(5, parm.IDLength);
            // Assert.Throws demands exactly System.Exception, so a derived exception type would
            // fail this check.
            Assert.Throws<Exception>(() => generator.GeneratNewID(new IDGenerateParm { BaseValue = "A1" }));
        }

        [Fact]
        public void CurrentMonthRangeHoldsBothItsBounds()
        {
            DateTime sdt, edt, now = DateTime.Now;
            // The range code is given in lower case here and in upper case in the next test.
            DateTimeHelper.FormateSDAndED("cm", "", out sdt, out edt);

            Assert.Equal(new DateTime(now.Year, now.Month, 1), sdt);
            // The end bound is the last millisecond before the next month starts; for March it is
            // 31 March 23:59:59.999.
            Assert.Equal(sdt.AddMonths(1).AddMilliseconds(-1), edt);
            Assert.True(DateTimeHelper.IsRange(sdt, sdt, edt));
            Assert.True(DateTimeHelper.IsRange(edt, sdt, edt));
            // IsRange includes both bounds and rejects anything one millisecond outside either of
            // them.
            Assert.False(DateTimeHelper.IsRange(sdt.AddMilliseconds(-1), sdt, edt));
            Assert.False(DateTimeHelper.IsRange(edt.AddMilliseconds(1), sdt, edt));
        }

        [Fact]
        public void YearLastMonthsAndUnknownRanges()
        {
            DateTime sdt, edt, now = DateTime.Now, month = new DateTime(now.Year, now.Month, 1);

            DateTimeHelper.FormateSDAndED("CY", "", out sdt, out edt);
            Assert.Equal(new DateTime(now.Year, 1, 1), sdt);
            Assert.Equal(new DateTime(now.Year + 1, 1, 1).AddMilliseconds(-1), edt);

            // "NM" with "3" covers three whole months ending with the current one: from the first
            // day two months back to the end of this month.
            DateTimeHelper.FormateSDAndED("NM", "3", out sdt, out edt);
            Assert.Equal(month.AddMonths(-2), sdt);
            Assert.Equal(month.AddMonths(1).AddMilliseconds(-1), edt);

            // An unknown code gives the widest possible range.
            DateTimeHelper.FormateSDAndED("XX", "", out sdt, out edt);
            Assert.Equal(DateTime.MinValue, sdt);
            Assert.Equal(DateTime.MaxValue, edt);
        }

        [Fact]
        public void UnixStampsConvertBothWays()
        {
            // 86400 seconds is one day after the epoch; the result is converted to UTC before
            // comparing, so StampToDateTime returns local time.
            Assert.Equal(new DateTime(1970, 1, 2), DateTimeHelper.StampToDateTime("86400").ToUniversalTime());
            Assert.Equal(1700000000, DateTimeHelper.DateTimeToStamp(DateTimeHelper.StampToDateTime("1700000000")));
        }

        [Fact]
        public void LogWriterAppendsEventsInTheLogSiteFolder()
        {
            string site = ConfigUtil.AppKeyValue("LogSite");
            // LogSite must be "." so that the log files land in the working directory.
            Assert.Equal(".", site);
            string named = Path.Combine(site, "CommonUnitTestLog.txt");
            // Deleting first makes the match below see only this run's entries.
            File.Delete(named);

            LogWriter.writestr("CommonUnitTestLog", "first");
            LogWriter.writestr("CommonUnitTestLog", "second");
            // The one-argument overload writes to WX_SystemErrLog.txt in the same folder.
            LogWriter.writestr("to the error log");

            // Each entry is prefixed "事件：", and the pattern needs "first" before "second", so
            // writes append in call order.
            Assert.Matches("事件：first[\\s\\S]*事件：second", File.ReadAllText(named));
            Assert.Contains("事件：to the error log", File.ReadAllText(Path.Combine(site, "WX_SystemErrLog.txt")));
        }

        [Fact]
        public void SaveTxtReplacesTheFile()
        {
            string file = Path.GetTempFileName();
            FileUnit.SaveTxt(new StringBuilder("older and longer"), file);
            // The shorter second text has to replace the first completely; any leftover tail of
            // "older and longer" would break the equality.
            FileUnit.SaveTxt(new StringBuilder("新"), file);
            Assert.Equal("新", File.ReadAllText(file));
            File.Delete(file);
        }

        [Fact]
        public void JsonRoundTrips()
        {
            var tree = new JSonTree { id = "1", text = "根", Checked = true };
            tree.children.Add(new JSonTree { id = "2", text = "leaf" });
            // JSonTree's children list exists without being assigned, so Add can be called on it
            // directly.
            string json = JsonHelper.JsonSerializer(new CommonResult<JSonTree> { Success = true, Msg = "ok", Data = tree });

            var back = JsonHelper.JsonDeserialize<CommonResult<JSonTree>>(json);
            Assert.True(back.Success);
            Assert.Equal("ok", back.Msg);
            Assert.Equal("根", back.Data.text);
            Assert.Equal("leaf", back.Data.children[0].text);
            Assert.False(JsonHelper.JsonDeserialize<JSonReturnResultInfo>("{\"Success\":false,\"Msg\":\"no\"}").Success);
        }

        [Fact]
        public void ScriptSnippetsEncodeTheMessage()
        {
            Assert.Equal("<script>alert('it\\u0027s');</script>", JSHelper.Alert("it's"));
            Assert.Equal("<script>alert('saved');window.location='/list.aspx?a=1'</script>", JSHelper.AlertAndRedir("saved", "/list.aspx?a=1"));
            // The count 2 becomes history.go(-2).
            Assert.Equal("<script>alert('no');history.go(-2)</script>", JSHelper.AlertAndBack("no", 2));
            Assert.Equal("<script>alert('done');window.opener.location.href=window.opener.location.href;</script>", JSHelper.AlertAndRefurbish("done"));
            // Back(null) produces only a one-step history.go(-1), with no alert.
            Assert.Equal("<script>history.go(-1)</script>", JSHelper.Back(null));
        }

        [Fact]
        public void NumberStringsSortDescending()
        {
            var list = new List<string> { "2", "10", "1" };
            list.Sort(new StringDescComparer());
            // The strings are compared as numbers: "10" comes first, whereas an ordinal descending
            // sort would put "2" first.
            Assert.Equal(new[] { "10", "2", "1" }, list);
        }
    }
}
