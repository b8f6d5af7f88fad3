/*
 * Gathers static web helpers: a reachability check, path mapping, splitting content into pages
 * with a pager, query-string rewriting, client IP detection, query re-encoding and a UTF-8 POST
 * request. Several members read HttpContext.Current, so they only work inside a request.
 * getPageContent builds each pager link through getUrlandPram, which rewrites or appends the p
 * parameter on the current raw URL. IPAddress relies on IsIPAddress both to validate forwarded
 * entries and to guarantee they are long enough for its prefix checks.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Collections.Specialized;

namespace CommonUnit.Base
{
    public class HttpHelper
    {
        #region 0. 测试http地址是否正常访问，如果能正常访问返回true

        /// <summary>
        /// 测试http地址是否正常访问，如果能正常访问返回true
        /// </summary>
        /// <param name="urlstr">地址</param>
        /// <returns>true 成功</returns>
        public static bool gethttp(string urlstr)
        {
            WebRequest request = WebRequest.Create(urlstr);
            HttpWebResponse httpres;
            // GetResponse throws WebException for failed connections and non-success statuses, and
            // these are reported as unreachable. Other exceptions are not caught, such as an
            // invalid URI from Create.
            try
            {
                httpres = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException)
            {
                return false;
            }
            string content = "";
            Stream stream = httpres.GetResponseStream();
            StreamReader reader = new StreamReader(stream, Encoding.GetEncoding("GB2312"));
            string line = "";
            // The body is decoded as GB2312 and its lines are joined without separators, because
            // only whether anything was read matters.
            while (line != null)
            {
                line = reader.ReadLine();
                if (line != null)
                    content += line;
            }
            httpres.Close();
            // A URL that responds with an empty body also returns false.
            if (content == "")
            {
                return false;
            }
            return true;
        }

        #endregion

        #region 1、获取地址全路径名

        public static string GetPhyPath(string webpath)
        {
            // A path that already contains "~/" is mapped as is; otherwise "~" is prefixed, so
            // "/upload/a.jpg" is mapped as "~/upload/a.jpg".
            if (webpath.Contains("~/"))
                return System.Web.HttpContext.Current.Request.MapPath(webpath);
            else
                return System.Web.HttpContext.Current.Request.MapPath("~" + webpath);
        }

        #endregion

        #region 2.处理列表翻页问题

        /// <summary>
        /// 获取分页数据
        /// </summary>
        /// <param name="strContent">分页数据文件</param>
        /// <param name="Pindex">分页当前位置</param>
        /// <returns>返回数据</returns>
        public static string getPageContent(string strContent, int Pindex)
        {
            //分离数据

            string[] pages = Regex.Split(strContent, Regex.Escape("[pages]"));

            // The split uses Regex.Escape because the brackets would otherwise form a character
            // class. Text without the marker gives a single page, so no pager is added.
            int pageCount = pages.Length;

            StringBuilder sb = new StringBuilder();

            // An index outside 1..pageCount, including zero or a negative value, falls back to the
            // first page's content. For "A[pages]B[pages]C" with Pindex 2, the result is "B"
            // followed by the pager.
            if (Pindex >= 1 && (pageCount >= Pindex))
            {
                sb.Append(pages[Pindex - 1]);
            }
            else
            {
                //显示
                sb.Append(pages[0]);
            }

            // For that example the pager holds a previous link with p=1, links for pages 1 and 3,
            // page 2 as a plain span, and a next link with p=3.
            if (pageCount > 1)
            {
                StringBuilder sb2 = new StringBuilder();
                //分页增加
                sb2.Append("<div class='newspage'>");

                //上一页
                if (Pindex > 1)
                {
                    int num = Pindex - 1;
                    sb2.Append("<a href='" + HttpUtility.HtmlAttributeEncode(getUrlandPram("p", num.ToString())) + "'>上一页</a>");
                }


                // The current page is rendered as a span rather than a link. Each link URL is
                // HTML-attribute-encoded after getUrlandPram rewrites p.
                for (int i = 1; i <= pageCount; i++)
                {
                    if (i == Pindex)
                        sb2.Append("<span>" + i.ToString() + "</span>  ");
                    else
                        sb2.Append(" <a href='" + HttpUtility.HtmlAttributeEncode(getUrlandPram("p", i.ToString())) + "'>" + i.ToString() + " </a> ");
                }

                //下一页
                if (pageCount > Pindex)
                {
                    int num = Pindex + 1;
                    sb2.Append("<a href='" + HttpUtility.HtmlAttributeEncode(getUrlandPram("p", num.ToString())) + "'>下一页</a>");
                }

                sb2.Append("</div>");

                sb.Append(sb2.ToString());
            }

            //返回数据
            return sb.ToString();
        }


        /// <summary>
        /// 获取页面URL
        /// </summary>
        /// <param name="queryString">参数名称</param>
        /// <param name="setValue">对应参数的参数值</param>
        /// <returns></returns>
        public static String getUrlandPram(string queryString, string setValue)
        {
            // RawUrl keeps the requested path and query, so other parameters survive the rewrite.
            string url = HttpContext.Current.Request.RawUrl;
            // The lookbehind matches only the value after "?name=" or "&name=",
            // case-insensitively. The name is inserted without escaping, so regex characters in it
            // act as pattern syntax. \w+ needs a non-empty value, so "p=" with no value does not
            // match and a second p is appended.
            string pattern = @"(?<=[?&]" + queryString + "=)(\\w+)\\b";
            Regex rx = new Regex(pattern, RegexOptions.IgnoreCase);
            if (rx.IsMatch(url))
            {
                // For "/news.aspx?id=5&p=2", setting p to 3 gives "/news.aspx?id=5&p=3".
                url = rx.Replace(url, setValue);
            }
            else
            {
                // The separator depends on whether the request has any query string: "?" when it
                // has none, "&" otherwise.
                string query = HttpContext.Current.Request.Url.Query;
                if (string.IsNullOrEmpty(query))
                    url = url + "?" + queryString + "=" + setValue;
                else
                    url = url + "&" + queryString + "=" + setValue;
            }

            return url;
        }

        #endregion

        #region 3、获取IP地址

        /// <summary>
        /// 判断是否IP地址
        /// </summary>
        /// <param name="ip">判断字符串</param>
        /// <returns>返回判断结果</returns>
        public static bool IsIPAddress(string ip)
        {
            if (ip == null || ip == string.Empty || ip.Length < 7 || ip.Length > 15) return false;

            string regformat = @"^\d{1,3}[\.]\d{1,3}[\.]\d{1,3}[\.]\d{1,3}$";

            Regex regex = new Regex(regformat, RegexOptions.IgnoreCase);
            return regex.IsMatch(ip);
        }


        /// <summary>
        /// 获取请求服务器IP地址
        /// </summary>
        public static string IPAddress
        {
            get
            {
                string result = String.Empty;

                // X-Forwarded-For is consulted first because, behind a proxy, REMOTE_ADDR holds
                // the proxy's address.
                result = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];

                if (result != null && result != String.Empty)
                {
                    //可能有代理 
                    if (result.IndexOf(".") == -1)    //没有"."肯定是非IP格式 
                        result = null;
                    else
                    {
                        if (result.IndexOf(",") != -1)
                        {
                            //有",",估计多个代理。取第一个不是内网的IP。 
                            result = result.Replace(" ", "").Replace("'", "");
                            // Spaces and single quotes were stripped just before, so entries split
                            // cleanly on commas or semicolons.
                            string[] forwardedIps = result.Split(",;".ToCharArray());
                            for (int i = 0; i < forwardedIps.Length; i++)
                            {
                                if (IsIPAddress(forwardedIps[i])
                                        && forwardedIps[i].Substring(0, 3) != "10."
                                        && forwardedIps[i].Substring(0, 7) != "192.168"
                                        && forwardedIps[i].Substring(0, 7) != "172.16.")
                                {
                                    return forwardedIps[i];    //找到不是内网的地址 
                                }
                            }
                            result = null;    //全是内网或非IP，取IP 
                        }
                        else if (IsIPAddress(result)) //代理即是IP格式 
                            return result;
                        else
                            result = null;    //代理中的内容 非IP，取IP 
                    }
                }

                // A single forwarded value without a comma was returned after the shape check
                // alone, without the private-prefix test. Otherwise the address falls back to
                // REMOTE_ADDR, then to UserHostAddress.
                if (result == null || result == String.Empty)
                    result = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];

                if (result == null || result == String.Empty)
                    result = HttpContext.Current.Request.UserHostAddress;

                return result;
            }
        }

        #endregion

        #region 4、解决Request.Url传递中文参数出现乱码

        /// <summary>
        /// 解决Request.Url传递中文参数出现乱码
        /// </summary>
        /// <param name="chineseUrl">中文参数</param>
        /// <returns>返回编码结果</returns>
        public static string InitChineseUrl(string chineseUrl)
        {
            try
            {
                // new Uri throws for relative or malformed input, and the catch then returns the
                // input unchanged.
                Uri url = new Uri(chineseUrl);
                //获取get参数
                NameValueCollection col = HttpUtility.ParseQueryString(url.Query, Encoding.GetEncoding("utf-8"));
                // An empty builder marks the first parameter, which gets "?" instead of "&".
                string builder = "";
                for (int i = 0; i < col.Count; i++)
                {
                    if (builder.Trim() == string.Empty)
                    {
                        builder = "?" + col.Keys[i] + "=" + HttpUtility.UrlEncode(col[i]);
                    }
                    else
                    {
                        builder = builder + "&" + col.Keys[i] + "=" + HttpUtility.UrlEncode(col[i]);
                    }
                }
                // Only the text before the first '?' is kept, so anything after the query, such as
                // a fragment, is not carried over. A URL with no query comes back whole.
                string baseUrl = chineseUrl.Split('?')[0] + builder;

                //重新组合URL（已UTF-8编码）
                return baseUrl;
            }
            catch
            {
                return chineseUrl;
            }
        }
        #endregion

        #region 5、http请求封装

        /// <summary>  
        /// Post方式请求  
        /// </summary>  
        /// <param name="url">请求地址，Https</param>  
        /// <param name="contentType">内容类，application/json、application/x-www-form-urlencoded</param>  
        /// <param name="requestData">请求数据，字符串</param>  
        /// <returns>返回信息</returns>  
        public static string SendPostHttpRequest(string url, string contentType, string requestData)
        {
            WebRequest request = WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = contentType;

            // ContentLength comes from the UTF-8 byte count, not the character count, and must be
            // set before the request stream is opened.
            byte[] payload = System.Text.Encoding.UTF8.GetBytes(requestData);
            request.ContentLength = payload.Length;
            string responseText = string.Empty;

            try
            {
                // The request stream is disposed before GetResponse, so the body is complete when
                // the response is requested.
                using (Stream writer = request.GetRequestStream())
                {
                    writer.Write(payload, 0, payload.Length);
                }

                // Non-success statuses make GetResponse throw WebException. The catch rethrows
                // with the original stack, so callers see every failure.
                using (WebResponse response = request.GetResponse())
                {
                    if (response != null)
                    {
                        using (Stream stream = response.GetResponseStream())
                        {
                            // The response is decoded as UTF-8 regardless of any charset the
                            // server declares.
                            using (StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8))
                            {
                                responseText = reader.ReadToEnd();
                            }
                        }

                    }

                }
            }
            catch (System.Exception)
            {
                throw;
            }

            return responseText;
        }

        #endregion

    }
}
