/*
 * Tests TreeDataBuilder.SimpleTree by serializing its result to JSON and comparing whole strings,
 * so field names and their order matter. Items builds a root with two children plus an orphan
 * whose parent "8" is missing from the list, and the orphan never appears under the top parent
 * "0".
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using Xunit;

namespace CommonUnit.Tests
{
    public class TreeDataBuilderTests
    {
        private static List<CommonTreeData> Items(bool rootHasChild)
        {
            // rootHasChild goes into the sixth constructor argument, and "r" is the root's
            // attributes value.
            return new List<CommonTreeData>
            {
                new CommonTreeData("1", "root", "0", false, "r", rootHasChild),
                new CommonTreeData("2", "a", "1", false, null),
                new CommonTreeData("3", "b", "1", false, null),
                new CommonTreeData("9", "orphan", "8", false, null)
            };
        }

        private static string Json(object tree)
        {
            return new JavaScriptSerializer().Serialize(tree);
        }

        [Fact]
        public void SimpleTreeNestsChildrenAndChecksOnlyLeaves()
        {
            var checkedList = new List<string> { "1", "2" };

            // "1" is in the checked list, but the root comes out unchecked because it has
            // children; only the leaf "2" is checked.
            Assert.Equal("[{\"id\":\"1\",\"text\":\"root\",\"check\":false,\"children\":["
                + "{\"id\":\"2\",\"text\":\"a\",\"check\":true,\"children\":[],\"attributes\":null},"
                + "{\"id\":\"3\",\"text\":\"b\",\"check\":false,\"children\":[],\"attributes\":null}],\"attributes\":\"r\"}]",
                Json(TreeDataBuilder.SimpleTree(Items(true), "0", checkedList)));

            // Casting to ITreeData selects the other overload, whose nodes also carry pid.
            Assert.Equal("[{\"id\":\"1\",\"text\":\"root\",\"check\":false,\"children\":["
                + "{\"id\":\"2\",\"text\":\"a\",\"check\":true,\"children\":[],\"pid\":\"1\",\"attributes\":null},"
                + "{\"id\":\"3\",\"text\":\"b\",\"check\":false,\"children\":[],\"pid\":\"1\",\"attributes\":null}],\"pid\":\"0\",\"attributes\":\"r\"}]",
                Json(TreeDataBuilder.SimpleTree(Items(true).Cast<ITreeData>().ToList(), "0", checkedList)));
        }

        [Fact]
        public void OnlyTheITreeDataOverloadHonoursHasChild()
        {
            var checkedList = new List<string> { "1" };

            // With HasChild false, the ITreeData overload treats the root as a leaf: it nests no
            // children and marks the root checked.
            Assert.Equal("[{\"id\":\"1\",\"text\":\"root\",\"check\":true,\"children\":[],\"pid\":\"0\",\"attributes\":\"r\"}]",
                Json(TreeDataBuilder.SimpleTree(Items(false).Cast<ITreeData>().ToList(), "0", checkedList)));
            // The CommonTreeData overload gives the same output whatever HasChild is set to.
            Assert.Equal(Json(TreeDataBuilder.SimpleTree(Items(true), "0", checkedList)),
                Json(TreeDataBuilder.SimpleTree(Items(false), "0", checkedList)));
        }
    }
}
