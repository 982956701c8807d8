/*
 * Tests the UI Automation accessibles that the support code builds for a form of TreeList,
 * TreeView, TabControl, XtraTabControl, a docked bar and a button, by calling their properties and
 * pattern providers as a client does. The constructor builds the same node and page layout in each
 * test, shows the form, and creates the child accessibles. Only after that does it subscribe to
 * the stub's UiaCore events, so the event list starts empty. Dispose unsubscribes and turns off
 * the static recording switch. Tests run one after another because UiaCore's events and
 * UIASupport.IsUIARecordingEnabled are static and every test shares them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AdUiaSupport;
using Autodesk.UiaSupport;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Controls;
using DevExpress.XtraTab;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using UIAutomationCore;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Autodesk.DevExpressUiaSupport.Tests
{
    /// <summary>
    /// Drives the accessibles of a form's controls as a UI Automation client does
    /// </summary>
    public class AccessibleTests : IDisposable
    {
        /// <summary>
        /// 800 by 200 leaves room for the four 200-wide controls side by side above the bar docked
        /// at the bottom.
        /// </summary>
        private readonly Form _form = new Form { ClientSize = new Size(800, 200) };
        private readonly TreeList _treeList = new TreeList { Bounds = new Rectangle(0, 0, 200, 150) };
        private readonly TreeListNode _root;
        private readonly TreeListNode _open;
        private readonly SubclassedTreeView _treeView = new SubclassedTreeView { Bounds = new Rectangle(200, 0, 200, 150) };
        private readonly TabControl _tabControl = new TabControl { Bounds = new Rectangle(400, 0, 200, 150) };
        private readonly XtraTabControl _xtraTabControl = new XtraTabControl { Bounds = new Rectangle(600, 0, 200, 150) };
        private readonly DockedBarControl _bar = new DockedBarControl { Dock = DockStyle.Bottom, Height = 24 };
        private readonly Button _button = new Button();
        /// <summary>
        /// Every UIA event raised after the constructor subscribes, in order: Value is null for
        /// plain events and the new value as text for property changes.
        /// </summary>
        private readonly List<(object Provider, int Id, string Value)> _events = new List<(object, int, string)>();

        public AccessibleTests()
        {
            _treeList.Columns.Add();
            _treeList.Columns.Add();
            // AppendNode numbers nodes from 0, so Root is 0, Child A 1, Open 2 and Leaf 3. Only
            // Open is expanded, so the shown rows are Root, Open, Leaf.
            _root = _treeList.AppendNode(new object[] { "Root", 1 }, null);
            _treeList.AppendNode(new object[] { "Child A", 2 }, _root);
            _open = _treeList.AppendNode(new object[] { "Open", 3 }, null);
            _treeList.AppendNode(new object[] { "Leaf", 4 }, _open);
            _open.Expand();

            // The TreeView mirrors the TreeList's tree, so the same assertions can run against
            // both.
            _treeView.Nodes.Add("Root").Nodes.Add("Child A");
            var open = _treeView.Nodes.Add("Open");
            open.Nodes.Add("Leaf");
            open.Expand();

            _tabControl.TabPages.Add(new TabPage("First"));
            _tabControl.TabPages.Add(new TabPage("Second"));
            _xtraTabControl.TabPages.Add(new XtraTabPage { Text = "First" });
            _xtraTabControl.TabPages.Add(new XtraTabPage { Text = "Second" });
            _bar.AddItem(new BarButtonItem { Hint = "Open" });
            _bar.AddItem(new BarButtonItem { Hint = "Save" });

            _form.Controls.AddRange(new Control[] { _treeList, _treeView, _tabControl, _xtraTabControl, _bar, _button });
            _form.Show();
            // Creating the accessibles before subscribing below keeps any events raised while they
            // are created out of _events.
            UiaObjectAccessor.CreateChildControlAccessible(_form, null);
            UiaCore.AutomationEventRaised += _OnAutomationEvent;
            UiaCore.AutomationPropertyChangedEventRaised += _OnPropertyChanged;
        }

        public void Dispose()
        {
            UiaCore.AutomationEventRaised -= _OnAutomationEvent;
            UiaCore.AutomationPropertyChangedEventRaised -= _OnPropertyChanged;
            // The recording switch is static, so a test that turns it on would otherwise leave it
            // on for the next test.
            UIASupport.IsUIARecordingEnabled = false;
            _form.Dispose();
        }

        [Fact]
        public void CreatesAccessiblesFromTheProvidersMaps()
        {
            Assert.Equal("TreeControlAccessible", _Accessible(_treeList).GetType().Name);
            Assert.Equal("TreeControlAccessible", _Accessible(_treeView).GetType().Name);
            Assert.Equal("ToolBarAccessible", _Accessible(_bar).GetType().Name);
            Assert.Null(_Accessible(_button));
            foreach (var tabControl in new Control[] { _tabControl, _xtraTabControl })
            {
                var accessible = _Accessible(tabControl);
                Assert.Equal("TabControlAccessible", accessible.GetType().Name);
                // 30003 is the UIA ControlType property; 50018 is the Tab control type and 50019
                // the TabItem type.
                Assert.Equal(50018, accessible.GetPropertyValue(30003));
                // The tab control's children must be its pages' accessibles, in the same order as
                // its Controls.
                Assert.Equal(tabControl.Controls.Cast<Control>().Select(_Accessible), accessible.Children);
                Assert.All(accessible.Children, page => Assert.Equal(50019, page.GetPropertyValue(30003)));
            }
        }

        [Fact]
        public void TreeNodesOfRootsAndExpandedNodesAreFoundByName()
        {
            foreach (var (tree, leafId) in new[] { ((Control)_treeList, "Leaf_2-3"), (_treeView, "Leaf_1-0") })
            {
                // 30005 is the Name property. Child A is missing because Root is collapsed, while
                // Leaf is listed because Open is expanded.
                Assert.Equal(new object[] { "Root", "Open", "Leaf" }, _Accessible(tree).Children.Select(node => node.GetPropertyValue(30005)));
                var leaf = _Node(tree, "Leaf");
                // 30011 is the AutomationId and 50024 the TreeItem type. In the TreeList ids, 2
                // and 3 are the ids of Open and Leaf; in the TreeView ids, 1 is Open's index among
                // the roots and 0 is Leaf's index under it.
                Assert.Equal(leafId, leaf.GetPropertyValue(30011));
                Assert.Equal(50024, leaf.GetPropertyValue(30003));
                Assert.Null(_Node(tree, "Child A"));
            }

            // Leaf is the third shown row, so its first cell starts at the 15-wide indicator, 20
            // below the header plus 2 rows of 18. It is 75 wide (the default column width) and 18
            // high; 30001 is the BoundingRectangle property.
            var cell = _treeList.PointToScreen(new Point(15, 20 + (2 * 18)));
            Assert.Equal(new double[] { cell.X, cell.Y, 75, 18 }, _Node(_treeList, "Leaf").GetPropertyValue(30001));
            var treeNode = _treeView.Nodes[1].Nodes[0];
            var location = _treeView.PointToScreen(treeNode.Bounds.Location);
            Assert.Equal(new double[] { location.X, location.Y, treeNode.Bounds.Width, treeNode.Bounds.Height }, _Node(_treeView, "Leaf").GetPropertyValue(30001));
        }

        [Fact]
        public void TogglePatternExpandsAndCollapsesANode()
        {
            foreach (var tree in new Control[] { _treeList, _treeView })
            {
                // 10015 is the Toggle pattern. Toggling Root twice should expand it and then
                // collapse it again, which the asserts after the loop confirm.
                dynamic toggle = _Node(tree, "Root").GetPatternProvider(10015);
                toggle.Toggle();
                // Runs pending window messages before the next check.
                Application.DoEvents();
                Assert.NotNull(_Node(tree, "Child A"));
                toggle.Toggle();
                Application.DoEvents();
            }

            Assert.False(_root.Expanded);
            Assert.False(_treeView.Nodes[0].IsExpanded);
        }

        [Fact]
        public void ExpandAndCollapseWhileRecordingRaiseToggleState()
        {
            // Before recording is turned on, expanding raises nothing.
            _root.Expand();
            _treeView.RaiseAfterExpand(_treeView.Nodes[0], TreeViewAction.Expand);
            Assert.Empty(_events);

            UIASupport.IsUIARecordingEnabled = true;
            _root.Collapse();
            _treeView.RaiseAfterCollapse(_treeView.Nodes[0], TreeViewAction.Collapse);
            // An expand whose action is Unknown is not an expand or collapse reported by Windows,
            // so the Open node raises no event. 30086 is the Toggle state property.
            _treeView.RaiseAfterExpand(_treeView.Nodes[1], TreeViewAction.Unknown);
            _root.Expand();
            var treeListNode = _Node(_treeList, "Root");
            var treeViewNode = _Node(_treeView, "Root");
            Assert.Equal(new (object, int, string)[]
            {
                (treeListNode, 30086, "ToggleState_Off"),
                (treeViewNode, 30086, "ToggleState_Off"),
                (treeListNode, 30086, "ToggleState_On"),
            }, _events);
            Assert.Equal("ToggleState_On", ((dynamic)treeListNode.GetPatternProvider(10015)).ToggleState.ToString());
            // RaiseAfterCollapse and RaiseAfterExpand only raise the events and never expanded the
            // TreeView's Root, so its toggle state is Off.
            Assert.Equal("ToggleState_Off", ((dynamic)treeViewNode.GetPatternProvider(10015)).ToggleState.ToString());
        }

        [Fact]
        public void ValuePatternSetsACellAndItsChangeIsRaised()
        {
            var node = _Node(_treeList, "Leaf");
            // 10002 is the Value pattern. "size:9" changes no cell and raises nothing, while
            // "1:a:b" puts "a:b" in column 1. It is read back through Leaf's id 3 and raised once
            // as property 30045, the Value property.
            dynamic value = node.GetPatternProvider(10002);
            value.SetValue("size:9");
            value.SetValue("1:a:b");
            Assert.Equal("a:b", _treeList.FindNodeByID(3).GetDisplayText(_treeList.Columns[1]));
            Assert.Equal(new (object, int, string)[] { (node, 30045, "1:a:b") }, _events);
        }

        [Fact]
        public void MouseOnATreeListIsRecordedWithRowAndColumn()
        {
            // This press comes before recording is turned on, so it is not recorded.
            _RaiseMouse("OnMouseDown", new Point(100, 10));
            UIASupport.IsUIARecordingEnabled = true;
            // (100,10) is in the header of column 1, which spans x 90 to 165, so the row is -1.
            _RaiseMouse("OnMouseDown", new Point(100, 10));
            // x 5 is in the 15-wide indicator and y 30 is in Root's row, which spans y 20 to 38,
            // so the column is -1.
            _RaiseMouse("OnMouseUp", new Point(5, 30));
            // y 48 is in the second shown row, which belongs to Open. The 2 recorded is Open's
            // node id, not its shown row, which is 1.
            _RaiseMouse("OnMouseDoubleClick", new Point(100, 48));
            // x 180 is past the last column and y 100 is below the last row at 74, so both hits
            // are None and neither press is recorded.
            _RaiseMouse("OnMouseDown", new Point(180, 30));
            _RaiseMouse("OnMouseDown", new Point(50, 100));
            Assert.Equal(new object[] { "MouseDown:Left:None:-1,1", "MouseUp:Left:None:0,-1", "MouseDoubleClick:Left:None:2,1" }, _events.Select(e => e.Value));
        }

        [Fact]
        public void NodeAppendedLaterGetsAnAccessible()
        {
            // Only one value is given, so only the first column is set. The node under the
            // collapsed Root stays hidden.
            _treeList.AppendNode(new object[] { "New root" }, null);
            _treeList.AppendNode(new object[] { "New leaf" }, _open);
            _treeList.AppendNode(new object[] { "Hidden" }, _root);
            Assert.NotNull(_Node(_treeList, "New root"));
            Assert.NotNull(_Node(_treeList, "New leaf"));
            Assert.Null(_Node(_treeList, "Hidden"));
        }

        [Fact]
        public void TabSelectionIsRaisedAndCreatesThePagesAccessibles()
        {
            UIASupport.IsUIARecordingEnabled = true;
            _tabControl.TabPages[1].Controls.Add(new TreeView());
            _xtraTabControl.TabPages[1].Controls.Add(new TreeView());
            _tabControl.SelectedIndex = 1;
            _xtraTabControl.SelectedTabPage = _xtraTabControl.TabPages[1];

            var pages = new[] { _Accessible(_tabControl.TabPages[1]), _Accessible(_xtraTabControl.TabPages[1]) };
            // 20012 is the SelectionItem ElementSelected event, raised once for each newly
            // selected page.
            Assert.Equal(new (object, int, string)[] { (pages[0], 20012, null), (pages[1], 20012, null) }, _events);
            foreach (var page in pages)
            {
                // 10001 is the parent's Selection pattern and 10010 the page's SelectionItem
                // pattern. The TreeView added before the selection must now appear as the page's
                // only child.
                Assert.Equal(new object[] { page }, (object[])((dynamic)page.Parent.GetPatternProvider(10001)).GetSelection());
                Assert.Equal(1, (int)((dynamic)page.GetPatternProvider(10010)).IsSelected);
                Assert.Equal("TreeControlAccessible", page.Children.Single().GetType().Name);
            }

            _tabControl.TabPages.Clear();
            _xtraTabControl.TabPages.Clear();
        }

        [Fact]
        public void SelectionItemPatternSelectsAPageWhoseControlsAreFound()
        {
            // These two TreeViews appear in the container in the order they were added, first and
            // then second.
            _tabControl.TabPages[1].Controls.Add(new TreeView { Name = "first" });
            _tabControl.TabPages[1].Controls.Add(new TreeView { Name = "second" });
            foreach (var page in new Control[] { _tabControl.TabPages[1], _xtraTabControl.TabPages[1] })
            {
                ((dynamic)_Accessible(page).GetPatternProvider(10010)).Select();
            }

            Assert.Equal(1, _tabControl.SelectedIndex);
            Assert.Same(_xtraTabControl.TabPages[1], _xtraTabControl.SelectedTabPage);
            dynamic container = _Accessible(_tabControl.TabPages[1]).GetPatternProvider(10019);
            // 10019 is the ItemContainer pattern; with 30011, it finds the control whose Name is
            // "second". With property 0 the search matches any item after the start one: nothing
            // follows second, and the item after the first match is second.
            var second = container.FindItemByProperty(null, 30011, "second");
            Assert.Same(_Accessible(_tabControl.TabPages[1].Controls[1]), second);
            Assert.Null(container.FindItemByProperty(second, 0, null));
            Assert.Same(second, container.FindItemByProperty(container.FindItemByProperty(null, 0, null), 0, null));
        }

        [Fact]
        public void ToolBarButtonsAreInvokedAndTheirClicksRaised()
        {
            var buttons = _Accessible(_bar).Children;
            // Each button's AutomationId is its item's Hint.
            Assert.Equal(new object[] { "Open", "Save" }, buttons.Select(button => button.GetPropertyValue(30011)));
            // Each link is a square as high as the bar, so the second one starts one bar height
            // from the left.
            var bounds = _bar.VisibleLinks[1].ScreenBounds;
            Assert.Equal(new double[] { bounds.X, bounds.Y, bounds.Width, bounds.Height }, buttons[1].GetPropertyValue(30001));

            var clicked = 0;
            _bar.VisibleLinks[1].Item.ItemClick += (sender, e) => clicked++;
            ((dynamic)buttons[1].GetPatternProvider(10000)).Invoke();
            Application.DoEvents();
            Assert.Equal(1, clicked);
            // The Invoked event (20009) is expected even though recording was never turned on in
            // this test.
            Assert.Equal(new (object, int, string)[] { (buttons[1], 20009, null) }, _events);
        }

        [Fact]
        public void WinformControlUtilFindsTheCenterOfARowAColumnAndACell()
        {
            Assert.True(WinformControlUtil.IsXtraTreeList(_treeList));
            Assert.False(WinformControlUtil.IsXtraTreeList(_treeView));
            // 1 is Child A's id. Root is expanded afterwards, so Child A becomes the second shown
            // row. The expected centre is the indicator's x of 15/2=7 and a y of 20+18+9.
            Assert.Equal(_treeList.PointToScreen(new Point(7, 20 + 18 + 9)), _treeList.GetTreeListNodeCenterPosition(1, -1));
            Assert.True(_root.Expanded);
            // Column -1 points at the header: column 1 spans x 90 to 165, so its centre is x
            // 15+75+37 and y 20/2.
            Assert.Equal(_treeList.PointToScreen(new Point(15 + 75 + 37, 10)), _treeList.GetTreeListNodeCenterPosition(-1, 1));
            Assert.Equal(_treeList.PointToScreen(new Point(15 + 75 + 37, 20 + 9)), _treeList.GetTreeListNodeCenterPosition(0, 1));
            // Node 9 and column 9 do not exist, so both throw. A plain TreeView gives (-1,-1).
            Assert.Throws<ArgumentException>(() => _treeList.GetTreeListNodeCenterPosition(9, -1));
            Assert.Throws<ArgumentException>(() => _treeList.GetTreeListNodeCenterPosition(-1, 9));
            Assert.Throws<ArgumentException>(() => _treeList.GetTreeListNodeCenterPosition(0, 9));
            Assert.Equal(new Point(-1, -1), _treeView.GetTreeListNodeCenterPosition(0, 0));
        }

        [Fact]
        public void AccessibleIsForgottenWhenItsControlIsDisposed()
        {
            var page = _Accessible(_tabControl.TabPages[0]);
            var treeView = new TreeView();
            _tabControl.TabPages[0].Controls.Add(treeView);
            // Calling this again creates the accessible for the TreeView that was just added.
            UiaObjectAccessor.CreateChildControlAccessible(_form, null);
            // The handle is read before Dispose, because a disposed control can no longer give it.
            var handle = treeView.Handle;
            Assert.Single(page.Children);

            treeView.Dispose();
            Assert.Null(UiaObjectAccessor.TryGetAccessible(handle));
            Assert.Empty(page.Children);
        }

        private static UiaAccessibleObjectBase _Accessible(Control control)
        {
            // Reading Handle creates the window if it doesn't exist yet.
            return UiaObjectAccessor.TryGetAccessible(control.Handle);
        }

        private static UiaAccessibleObjectBase _Node(Control tree, string name)
        {
            dynamic container = _Accessible(tree).GetPatternProvider(10019);
            return container.FindItemByProperty(null, 30005, name);
        }

        private void _RaiseMouse(string method, Point location)
        {
            // Calls the protected mouse handlers by reflection, as if the mouse had acted on the
            // TreeList.
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(_treeList, new object[] { new MouseEventArgs(MouseButtons.Left, 1, location.X, location.Y, 0) });
        }

        private void _OnAutomationEvent(object provider, int eventId)
        {
            _events.Add((provider, eventId, null));
        }

        private void _OnPropertyChanged(object provider, int propertyId, object oldValue, object newValue)
        {
            // The new value is stored as text, so a toggle state is recorded by its enum name,
            // such as ToggleState_On.
            _events.Add((provider, propertyId, Convert.ToString(newValue)));
        }

        /// <summary>
        /// Raises AfterExpand and AfterCollapse with the action that Windows gives, which Mono's TreeView doesn't
        /// </summary>
        private class SubclassedTreeView : TreeView
        {
            public void RaiseAfterExpand(TreeNode node, TreeViewAction action)
            {
                OnAfterExpand(new TreeViewEventArgs(node, action));
            }

            public void RaiseAfterCollapse(TreeNode node, TreeViewAction action)
            {
                OnAfterCollapse(new TreeViewEventArgs(node, action));
            }
        }
    }
}
