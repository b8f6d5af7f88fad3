using System.Collections.Generic;

namespace CommonUnit.Base
{
    public class JSonTree
    {

        /// <summary>
        /// Starts children as an empty list so nodes can be added without a null check.
        /// </summary>
        public JSonTree()
        {
            children = new List<JSonTree>();
        }
        /// <summary>
        /// 树节点ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 树节点名称
        /// </summary>
        public string text { get; set; }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool Checked { get; set; }

        /// <summary>
        /// 子节点
        /// </summary>
        public List<JSonTree> children { get; set; }
    }
}
