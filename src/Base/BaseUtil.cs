/*
 * Collects small shared helpers: a generic result envelope, an app-settings lookup, and date
 * utilities. FormateSDAndED turns a period code into start and end bounds, and IsRange tests a
 * date against such bounds inclusively. StampToDateTime and DateTimeToStamp convert between Unix
 * seconds and local DateTime.
 */
using System;
using System.Web;
using System.Configuration;

namespace CommonUnit.Base
{
    /// <summary>
    /// 统一结果
    /// </summary>
    public class CommonResult<T>
    {
        public bool Success { get; set; }
        public string ErrMsg { get; set; }
        public string Msg { get; set; }
        public T Data { get; set; }
    }


    public class ConfigUtil
    {
        public static string AppKeyValue(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
    
    public class DateTimeHelper
    {
        public static void FormateSDAndED(string dateType, string dateAccount, out DateTime sdt, out DateTime edt)
        {
            // Codes other than CM, CY and NM leave the full MinValue to MaxValue range, so IsRange
            // then accepts any date.
            sdt = DateTime.MinValue;
            edt = DateTime.MaxValue;
            if (dateType.ToUpper() == "CM")
            {
                sdt = DateTime.Parse(DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-1");
                DateTime edt1 = DateTime.Now.AddMonths(1);
                edt = DateTime.Parse(edt1.Year.ToString() + "-" + edt1.Month.ToString() + "-1");
                // Stepping back one millisecond from the next month's first day gives an inclusive
                // end at 23:59:59.999 on the current month's last day.
                edt = edt.AddMilliseconds(-1);
            }
            if (dateType.ToUpper() == "CY")
            {
                sdt = DateTime.Parse(DateTime.Now.Year.ToString() + "-1-1");
                edt = DateTime.Parse((DateTime.Now.Year + 1).ToString() + "-1-1");
                edt = edt.AddMilliseconds(-1);
            }

            if (dateType.ToUpper() == "NM")
            {
                DateTime sdt1 = DateTime.Now.AddMonths(1);
                edt = DateTime.Parse(sdt1.Year.ToString() + "-" + sdt1.Month.ToString() + "-1");
                edt = edt.AddMilliseconds(-1);
                // dateAccount counts months including the current one: with "3" and now in month
                // M, this moves to month M-2, and the next line snaps to its first day. A
                // non-numeric value makes int.Parse throw.
                sdt = DateTime.Now.AddMonths(int.Parse(dateAccount) * (-1) + 1);
                sdt = DateTime.Parse(sdt.Year.ToString() + "-" + sdt.Month.ToString() + "-1");
            }
        }


        public static bool IsRange(DateTime CompareDT, DateTime SDT, DateTime EDT)
        {
            return CompareDT.CompareTo(SDT) >= 0 && CompareDT.CompareTo(EDT) <= 0;
        }
        
        /// <summary>
        /// 时间戳转DateTime
        /// </summary>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        public static DateTime StampToDateTime(string timeStamp)
        {
            DateTime dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            // Appending seven zeros multiplies the seconds by 10^7 to get ticks: "1500" becomes
            // 15000000000 ticks, which is 1500 seconds.
            long lTime = long.Parse(timeStamp + "0000000");
            TimeSpan toNow = new TimeSpan(lTime);
            return dateTimeStart.Add(toNow);
        }

        /// <summary>
        /// DateTime时间格式转换为Unix时间戳格式
        /// </summary>
        /// <param name="time"> DateTime时间格式</param>
        /// <returns>Unix时间戳格式</returns>
        public static int DateTimeToStamp(System.DateTime time)
        {
            System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            return (int)(time - startTime).TotalSeconds;
        }
    }
}
