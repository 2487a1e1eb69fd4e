using System.Linq;
using Meltavex.PACS.Graphics.Drawing;
using Xunit;

namespace Meltavex.Tests.Graphics
{
    public class TreeNodeTests
    {
        // 1 - 2 - 3 with a branch 2 - 4, built tail first as the vessel tracer does.
        static TreeNode<int> Tree()
        {
            var root = new TreeNode<int>(1, new TreeNode<int>(2, new TreeNode<int>(3)));
            root.FindNode(2).AddChild(new TreeNode<int>(4));
            return root;
        }

        [Fact]
        public void PathBetweenBranchTipsGoesThroughTheFork()
        {
            var root = Tree();
            var path = root.FindNode(3).FindPath(root.FindNode(4));
            Assert.Equal(new[] { 3, 2, 4 }, path.Select(n => n.Data));
            Assert.Null(root.FindNode(3).FindPath(new TreeNode<int>(9)));
        }

        [Fact]
        public void ReRootingACopyLeavesTheOriginal()
        {
            // As the centre-line spline is made: copy, re-root at the start, walk up from the end.
            var root = Tree();
            var copy = root.Copy();
            copy.FindNode(3).MakeNewRoot();
            var end = copy.GetHighestRoot().FindNode(4);

            Assert.Equal(3, copy.GetHighestRoot().Data);
            Assert.Equal(new[] { 3, 2, 4 }, end.GetSelfAndAllAncestors().Reverse().Select(n => n.Data));
            Assert.Equal(4, copy.GetHighestRoot().GetAllDescendants().Count());
            Assert.Equal(1, root.FindNode(3).GetHighestRoot().Data);
        }

        [Fact]
        public void LongestDoublePathNeedNotPassTheRoot()
        {
            // The colon centre line: root 1 - 2, then from 2 the branches 3 - 4 - 8 and 5 - 6. The
            // longest path runs tip to tip through the fork 2, not up to the root.
            var root = new TreeNode<int>(1, new TreeNode<int>(2, new TreeNode<int>(3, new TreeNode<int>(4, new TreeNode<int>(8)))));
            root.FindNode(2).AddChild(new TreeNode<int>(5, new TreeNode<int>(6)));
            double length;
            var path = root.TreeMaxDoublePath(out length, n => n.HasParent ? 1.0 : 0.0);

            Assert.Equal(5.0, length);
            Assert.Equal(new[] { 8, 4, 3, 2, 5, 6 }, path.Select(n => n.Data));
        }
    }
}
