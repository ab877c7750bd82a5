/*
 * Tests that NavTreeUtils keeps expanded folders across a rebuild: the expanded paths of an old
 * tree are taken as a snapshot and applied to a new tree of fresh nodes with the same paths. Node
 * implements INavTreeItem with plain settable properties.
 */
using System.Collections.ObjectModel;
using RetroUIStart.Models;
using RetroUIStart.ViewModels;
using Xunit;

namespace RetroUIStart.Tests
{
    public class NavTreeUtilsTests
    {
        /// <summary>
        /// A tree node of the test's own, since NavTreeItem holds WPF types.
        /// </summary>
        private class Node : INavTreeItem
        {
            public Node(string path, params Node[] children)
            {
                FullPathName = path;
                FriendlyName = path;
                Children = new ObservableCollection<INavTreeItem>(children);
            }

            public string FriendlyName { get; set; }
            public string FullPathName { get; set; }
            public bool IsExpanded { get; set; }
            public ObservableCollection<INavTreeItem> Children { get; set; }
            public void DeleteChildren() => Children = null;
        }

        [Fact]
        public void AFolderOpenBeforeARebuildIsOpenAfterIt()
        {
            // The inner node is expanded under an expanded parent, so the snapshot reaches it.
            var inner = new Node(@"P\A\B") { IsExpanded = true };
            var before = new ObservableCollection<INavTreeItem>
            {
                new Node(@"P\A", inner) { IsExpanded = true },
                new Node(@"P\C"),
            };

            var snapshot = NavTreeUtils.TakeSnapshot(before);

            // New nodes start collapsed, so only the paths in the snapshot end up expanded.
            var newInner = new Node(@"P\A\B");
            var newA = new Node(@"P\A", newInner);
            var newC = new Node(@"P\C");
            // The root P itself is never checked against the snapshot; ExpandSnapShotItems starts
            // from its children.
            NavTreeUtils.ExpandSnapShotItems(snapshot, new Node("P", newA, newC));

            Assert.Equal(new[] { @"P\A", @"P\A\B" }, snapshot);
            Assert.True(newA.IsExpanded);
            Assert.True(newInner.IsExpanded);
            Assert.False(newC.IsExpanded);
        }

        [Fact]
        public void TheSnapshotSkipsChildrenOfClosedFoldersAndPathsThatAreGone()
        {
            // This node is expanded, but its parent P\A is closed, so TakeSnapshot never walks
            // down to it.
            var hidden = new Node(@"P\A\B") { IsExpanded = true };
            var before = new ObservableCollection<INavTreeItem>
            {
                new Node(@"P\A", hidden),
                new Node(@"P\Gone") { IsExpanded = true },
            };

            var snapshot = NavTreeUtils.TakeSnapshot(before);

            var newA = new Node(@"P\A");
            // P\Gone has no node in the new tree and is skipped; P\A was closed, so it stays
            // closed.
            NavTreeUtils.ExpandSnapShotItems(snapshot, new Node("P", newA));

            Assert.Equal(new[] { @"P\Gone" }, snapshot);
            Assert.False(newA.IsExpanded);
        }
    }
}
