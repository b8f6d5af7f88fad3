/*
 * Builds small HTML script snippets that show an alert and then redirect, go back in history, or
 * reload the opener window; Back only goes back. Message and URL text pass through
 * JavaScriptStringEncode, so quotes and line breaks cannot end the single-quoted literals.
 */
using System.Web;

namespace CommonUnit.Base
{
    public class JSHelper
    {
        #region 弹出警示框即跳转
        /// <summary>
        /// 弹出警示框即跳转
        /// </summary>
        /// <param name="msg">警示信息</param>
        /// <param name="url">转向地址</param>
        /// <returns></returns>
        public static string AlertAndRedir(string msg, string url)
        {
            // The URL is also JavaScript-encoded before being assigned to window.location.
            return string.Format("<script>alert('{0}');window.location='{1}'</script>", HttpUtility.JavaScriptStringEncode(msg), HttpUtility.JavaScriptStringEncode(url));
        }
        #endregion

        #region 弹出警示框即返回
        /// <summary>
        /// 弹出警示框即返回
        /// </summary>
        /// <param name="msg">警示信息</param>
        /// <param name="backNumber">返回几个历史记录(如：返回上一个页面为1)</param>
        /// <returns></returns>
        public static string AlertAndBack(string msg, int backNumber)
        {
            // The count is negated in the script, so 2 gives history.go(-2), which is two pages
            // back.
            return string.Format("<script>alert('{0}');history.go(-{1})</script>", HttpUtility.JavaScriptStringEncode(msg), backNumber.ToString());
        }
        #endregion

        #region 弹出警示框并刷新原页面
        /// <summary>
        /// 弹出警示框并刷新原页面
        /// </summary>
        /// <param name="msg">要弹出的信息</param>
        /// <returns></returns>
        public static string AlertAndRefurbish(string msg)
        {
            // Assigning the opener's href to itself reloads the page that opened this window. This
            // depends on window.opener being set, as it is for a window opened with window.open.
            return string.Format("<script>alert('{0}');window.opener.location.href=window.opener.location.href;</script>", HttpUtility.JavaScriptStringEncode(msg));
        }
        #endregion

        #region 弹出警示框
        /// <summary>
        /// 弹出警示框
        /// </summary>
        /// <param name="msg">警示信息</param>
        /// <returns></returns>
        public static string Alert(string msg)
        {
            return string.Format("<script>alert('{0}');</script>", HttpUtility.JavaScriptStringEncode(msg));
        }
        #endregion

        #region 后退
        /// <summary>
        /// 后退
        /// </summary>
        /// <param name="backNumber">返回几个历史记录(如：返回上一个页面为1，为空时默认1)</param>
        /// <returns></returns>
        public static string Back(int? backNumber)
        {
            // A null count becomes 1, so Back(null) returns "<script>history.go(-1)</script>".
            if (backNumber == null)
                backNumber = 1;

            return string.Format("<script>history.go(-{0})</script>", backNumber.ToString());
        }
        #endregion

    }
}
