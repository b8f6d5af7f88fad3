/*
 * Builds a nested tree of anonymous objects from a flat list of ITreeData items linked by
 * parentid, each node carrying id, text, check, children and attributes. SimpleTree takes the
 * items whose parent is the given root id, and GetSimpleChildren recurses, using
 * HaveSimpleChildren to decide whether a node gets descendants. There are two parallel sets of
 * methods, one for List<ITreeData> and one for List<CommonTreeData>; only the first consults
 * HasChild and emits pid. CommonTreeData is a plain ITreeData holder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace CommonUnit
{
    public class TreeDataBuilder
    {
        /// <summary>
        /// 生成简易子级树形
        /// </summary>
        /// <returns>子树</returns>
        public static List<object> SimpleTree(List<ITreeData> objs, string baseParentID, List<string> checkedList)
        {
            List<object> list = new List<object>();
            foreach (ITreeData item in objs)
            {
                // Only direct children of baseParentID become roots. Each deeper level rescans the
                // whole list, so output order follows objs order.
                if (item.parentid.Equals(baseParentID))
                {
                    bool bcheck = HaveSimpleChildren(objs, item);
                    // Branch nodes get check false, and only leaves look up checkedList by id. A
                    // leaf's children is an empty list rather than null.
                    object od = new
                    {
                        id = item.id,
                        text = item.text,
                        check = bcheck ? false : checkedList.Contains(item.id),
                        children = bcheck ? GetSimpleChildren(objs, item, checkedList) : new List<object>(),
                        pid = item.parentid,
                        attributes = item.GenerateAppendTreeData()
                    };
                    list.Add(od);
                }
            }
            return list;
        }
        private static List<object> GetSimpleChildren(List<ITreeData> objs, ITreeData data, List<string> checkedList)
        {
            List<object> list = new List<object>();
            foreach (ITreeData item in objs)
            {
                if (item.parentid.Equals(data.id))
                {
                    bool bcheck = HaveSimpleChildren(objs, item);
                    object od = new
                    {
                        id = item.id,
                        text = item.text,
                        check = bcheck ? false : checkedList.Contains(item.id),
                        children = bcheck ? GetSimpleChildren(objs, item, checkedList) : new List<object>(),
                        pid = item.parentid,
                        attributes = item.GenerateAppendTreeData()
                    };
                    list.Add(od);
                }
            }
            return list;
        }
        private static bool HaveSimpleChildren(List<ITreeData> objs, ITreeData ls_data)
        {
            // A node with HasChild false counts as a leaf even if other items name it as parent,
            // so those items appear nowhere unless that id is baseParentID.
            if (!ls_data.HasChild)
                return false;
            foreach (ITreeData ls_c in objs)
            {
                if (ls_c.parentid == ls_data.id)
                    return true;
            }
            return false;
        }




        /// <summary>
        /// 生成简易子级树形
        /// </summary>
        /// <returns>子树</returns>
        public static List<object> SimpleTree(List<CommonTreeData> objs, string baseParentID, List<string> checkedList)
        {
            // A List<CommonTreeData> cannot be passed as List<ITreeData> because List<T> is
            // invariant, so this separate overload exists. Its nodes carry no pid field.
            List<object> list = new List<object>();
            foreach (ITreeData item in objs)
            {
                if (item.parentid.Equals(baseParentID))
                {
                    // This call resolves to the CommonTreeData overload, which ignores HasChild
                    // and decides only by whether some item names this node as parent.
                    bool bcheck = HaveSimpleChildren(objs, item);
                    object od = new
                    {
                        id = item.id,
                        text = item.text,
                        check = bcheck ? false : checkedList.Contains(item.id),
                        children = bcheck ? GetSimpleChildren(objs, item, checkedList) : new List<object>(),
                        attributes = item.GenerateAppendTreeData()
                    };
                    list.Add(od);
                }
            }
            return list;
        }
        private static List<object> GetSimpleChildren(List<CommonTreeData> objs, ITreeData data, List<string> checkedList)
        {
            List<object> list = new List<object>();
            foreach (ITreeData item in objs)
            {
                if (item.parentid.Equals(data.id))
                {
                    bool bcheck = HaveSimpleChildren(objs, item);
                    object od = new
                    {
                        id = item.id,
                        text = item.text,
                        check = bcheck ? false : checkedList.Contains(item.id),
                        children = bcheck ? GetSimpleChildren(objs, item, checkedList) : new List<object>(),
                        attributes = item.GenerateAppendTreeData()
                    };
                    list.Add(od);
                }
            }
            return list;
        }
        private static bool HaveSimpleChildren(List<CommonTreeData> objs, ITreeData ls_data)
        {
            foreach (ITreeData ls_c in objs)
            {
                if (ls_c.parentid == ls_data.id)
                    return true;
            }
            return false;
        }
    }//class


    /// <summary>
    /// Implements ITreeData explicitly, so its members are reachable only through an ITreeData
    /// reference, which is how TreeDataBuilder reads them.
    /// </summary>
    public class CommonTreeData : ITreeData
    {
        private string _id;
        private string _text;
        private string _parentid;
        private bool _checked;
        private object _attributes;
        private bool _hasChild;


        /// <summary>
        /// hasChild defaults to true, so the ITreeData overload then decides by scanning for
        /// children; passing false forces a leaf there.
        /// </summary>
        public CommonTreeData(string id,string text,string parentid,bool check,object attributes,bool hasChild=true)
        {
            _id = id;
            _text = text;
            _parentid = parentid;
            _checked = check;
            _attributes = attributes;
            _hasChild = hasChild;
        }


        string ITreeData.id
        {
            get { return _id; }
        }
        string ITreeData.text
        {
            get { return _text; }
        }
        string ITreeData.parentid
        {
            get { return _parentid; }
        }
        /// <summary>
        /// The builder never reads this flag; the check state in its output comes from checkedList.
        /// </summary>
        bool ITreeData.Checked
        {
            get
            {
                return _checked;
            }
            set
            {
                _checked = value;
            }
        }
        /// <summary>
        /// Returns the constructor's attributes object as given, and the builder places it in the
        /// node's attributes field.
        /// </summary>
        object ITreeData.GenerateAppendTreeData()
        {
            return _attributes;
        }
        bool ITreeData.HasChild
        {
            get
            {
                return _hasChild;
            }
            set
            {
                _hasChild = value;
            }
        }
    }
}
