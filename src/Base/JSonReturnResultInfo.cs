using System;
using CommonUnit.Base;

namespace CommonUnit.Base
{
    /// <summary>
    /// 返回结果信息
    /// </summary>
    public class JSonReturnResultInfo
    {
        /// <summary>
        /// 是否业务执行成功
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// 返回具体信息
        /// </summary>
        public String Msg { get; set; }
    }
}
