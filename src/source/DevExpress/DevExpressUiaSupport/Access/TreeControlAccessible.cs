/*
 * Exposes a WinForms TreeView or a DevExpress TreeList as a UI Automation outline, with one
 * TreeNodeAccessible child for each node reachable through expanded ancestors. The constructor
 * hooks the owner's events and builds accessibles for the visible top of the tree, and expand and
 * node-change events add accessibles for newly reachable nodes later. All node accessibles live in
 * one map keyed by a path id from TreeNodeAccessible.GetNodeId, which stops the same node being
 * created twice. When UIA recording is enabled, mouse clicks, cell edits and expand or collapse
 * changes are reported as automation property-changed events.
 */
using System.Windows.Forms;
using Autodesk.AdUiaSupport;
using AdUiaSupport.Uia;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Autodesk.UiaSupport;
using System.Collections.Generic;
using System;
using UIA;

namespace Autodesk.DevExpressUiaSupport
{
    public partial class TreeControlAccessible : ItemContainerAccessible
    {
        /// <summary>
        /// Maps a node's path id to its accessible. It is shared by every creation path and by the
        /// lookups in the event handlers, and RemoveAccessible sets it to null.
        /// </summary>
        private Dictionary<string, TreeNodeAccessible> _nodeIdAccessibleDic;

        public TreeControlAccessible(Control owner, UiaAccessibleObjectBase parent) : base(owner, parent)
        {
            _nodeIdAccessibleDic = new Dictionary<string, TreeNodeAccessible>();

            // A TreeList gets mouse, node-change and cell-value hooks as well as expand and
            // collapse, while a plain TreeView gets only expand and collapse. Any other owner gets
            // no children.
            var diTreeList = owner as TreeList;
            if (diTreeList != null)
            {
                diTreeList.MouseUp += _OnMouseUpEvent;
                diTreeList.MouseDown += _OnMouseDownEvent;
                diTreeList.MouseDoubleClick += _OnMouseDoubleClick;
                diTreeList.NodeChanged += _NodeChangedEvent;
                diTreeList.AfterExpand += _OnUiaNodeExpandedEvent;
                diTreeList.AfterCollapse += _OnUiaNodeCollapsedEvent;
                diTreeList.CellValueChanged += _OnCellValueChangedEvent;

                CreateTreeListNodeAccessibleChildren(diTreeList.Nodes);
            }
            else
            {
                var treeView = owner as TreeView;
                if (treeView != null)
                {
                    treeView.AfterExpand += _OnUiaNodeExpandedEvent;
                    treeView.AfterCollapse += _OnUiaNodeCollapsedEvent;
                    CreateTreeNodeAccessibleChildren(treeView.Nodes);
                }
            }
        }

        #region Create accessible

        /// <summary>
        /// Create accessible for nodes recursively
        /// </summary>
        /// <param name="nodes"></param>
        public void CreateTreeListNodeAccessibleChildren(TreeListNodes nodes)
        {
            if (nodes == null)
                return;

            // Only nodes under expanded parents are visited, so collapsed subtrees get their
            // accessibles later, when an expand handler or Toggle calls this again. Ids already in
            // the map are skipped, so calling this again on the whole tree only adds nodes that
            // are new.
            foreach (TreeListNode node in nodes)
            {
                var nodeId = TreeNodeAccessible.GetNodeId(node);
                if (!_nodeIdAccessibleDic.ContainsKey(nodeId))
                    _CreateNodeAccessible(node, nodeId);

                if (node.Expanded)
                {
                    CreateTreeListNodeAccessibleChildren(node.Nodes);
                }
            }
        }

        /// <summary>
        /// Create accessibles for windows forms TreeNode
        /// </summary>
        /// <param name="nodes"></param>
        public void CreateTreeNodeAccessibleChildren(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                var nodeId = TreeNodeAccessible.GetNodeId(node);
                if (!_nodeIdAccessibleDic.ContainsKey(nodeId))
                    _CreateNodeAccessible(node, nodeId);

                if (node.IsExpanded)
                {
                    CreateTreeNodeAccessibleChildren(node.Nodes);
                }
            }
        }
        #endregion


        protected override int GetControlTypeCore()
        {
            return AccessibleRoleControlTypeMap.GetControlType(AccessibleRole.Outline);
        }

        protected override void RemoveAccessible(object sender, EventArgs e)
        {
            // The map is cleared and dropped before the base class removes this accessible.
            if (_nodeIdAccessibleDic != null)
            {
                _nodeIdAccessibleDic.Clear();
                _nodeIdAccessibleDic = null;
            }

            base.RemoveAccessible(sender, e);
        }

        private void _OnMouseDownEvent(Object sender, MouseEventArgs e)
        {
            _OnUiaMouseEvent("MouseDown", e);
        }

        private void _OnMouseUpEvent(Object sender, MouseEventArgs e)
        {
            _OnUiaMouseEvent("MouseUp", e);
        }

        private void _OnMouseDoubleClick(Object sender, MouseEventArgs e)
        {
            _OnUiaMouseEvent("MouseDoubleClick", e);
        }

        private void _OnUiaMouseEvent(string mouseEvent, MouseEventArgs e)
        {
            // Nothing is reported unless recording is on, and only a TreeList owner produces a
            // message.
            if (!UIASupport.IsUIARecordingEnabled)
                return;

            var treeList = Owner as TreeList;
            if (treeList != null)
            {
                // -1 marks a missing part of the hit: a column header click has no row, and a row
                // indicator click has no column.
                int rowId = -1;
                int colId = -1;

                var hitTest = treeList.CalcHitInfo(e.Location);
                switch (hitTest.HitInfoType)
                {
                    case HitInfoType.RowIndicator:
                        rowId = hitTest.Node.Id;
                        break;
                    case HitInfoType.Column:
                        colId = hitTest.Column.AbsoluteIndex;
                        break;
                    case HitInfoType.Cell:
                        rowId = hitTest.Node.Id;
                        colId = hitTest.Column.AbsoluteIndex;
                        break;
                    default:
                        // Clicks on anything other than a row indicator, column header or cell are
                        // ignored.
                        return;
                }

                // For example, a left click with Shift held on the cell in node 5, column 2 gives
                // "MouseDown:Left:Shift:5,2".
                var message = $"{mouseEvent}:{e.Button}:{Control.ModifierKeys}:{rowId},{colId}";
                RaiseAutomationPropertyChangedEvent(30045, string.Empty, message);
            }
        }

        /// <summary>
        /// Update accessibles when add or remove nodes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _NodeChangedEvent(object sender, EventArgs e)
        {
            if(e is NodeChangedEventArgs)
            {
                // The whole tree is scanned again. Existing ids are skipped, so only accessibles
                // for added nodes are created.
                CreateTreeListNodeAccessibleChildren(((TreeList)Owner).Nodes);
            }
        }

        /// <summary>
        /// Notify uia accessible of cell value changed, format: "columnNumber:value"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _OnCellValueChangedEvent(object sender, EventArgs e)
        {
            var cellValueChangedEventArgs = e as CellValueChangedEventArgs;
            if(cellValueChangedEventArgs != null)
            {
                var uiaNode = _GetNodeAccessible(cellValueChangedEventArgs.Node);
                var columnNumber = cellValueChangedEventArgs.Column.AbsoluteIndex;
                // For example, column 2 changing to "Hello" gives "2:Hello".
                var value = $"{columnNumber}:{cellValueChangedEventArgs.Value}";
                uiaNode?.RaiseAutomationPropertyChangedEvent(30045, string.Empty, value);
            }
        }

        /// <summary>
        /// Update associated node, if necessary, and setup toggle state of node
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _OnUiaNodeExpandedEvent(object sender, EventArgs e)
        {
            var nodeId = string.Empty;
            // For a TreeList, the node and its children are handled whatever the event's action
            // is. For a TreeView, this only happens when the action is Expand.
            var treeListEventArgs = e as NodeEventArgs;
            if (treeListEventArgs != null)
            {
                var node = treeListEventArgs.Node;
                nodeId = TreeNodeAccessible.GetNodeId(node);
                if (!_nodeIdAccessibleDic.ContainsKey(nodeId))
                {
                    _CreateNodeAccessible(node, nodeId);
                }

                // Expand child
                CreateTreeListNodeAccessibleChildren(node.Nodes);
            }
            else
            {
                var treeNodeEventArgs = e as TreeViewEventArgs;
                if (treeNodeEventArgs != null && treeNodeEventArgs.Action == TreeViewAction.Expand)
                {
                    var node = treeNodeEventArgs.Node;
                    nodeId = TreeNodeAccessible.GetNodeId(node);
                    if (!_nodeIdAccessibleDic.ContainsKey(nodeId))
                    {
                        _CreateNodeAccessible(node, nodeId);
                    }

                    // Expand child
                    CreateTreeNodeAccessibleChildren(treeNodeEventArgs.Node.Nodes);
                }
            }

            // RaiseAutomationPropertyChangedEvent when expand, but there is nobody listened this event
            if (!UIASupport.IsUIARecordingEnabled)
                return;

            if (_nodeIdAccessibleDic.TryGetValue(nodeId, out var uiaNode))
            {
                uiaNode.RaiseAutomationPropertyChangedEvent(30086, uiaNode.ToggleState, ToggleState.ToggleState_On);
                uiaNode.ToggleState = ToggleState.ToggleState_On;
            }
        }

        private void _CreateNodeAccessible(object node, string id)
        {
            // The factory may return null. Then nothing is stored, and the next scan tries to
            // create this node again.
            TreeNodeAccessible uiaNode = UiaAccessibleFactory.CreateVirtualItemAccessible<TreeNodeAccessible>(node, this, AccessibleRole.OutlineItem);
            if (uiaNode != null)
                _nodeIdAccessibleDic.Add(id, uiaNode);
        }

        private void _OnUiaNodeCollapsedEvent(object sender, EventArgs e)
        {
            var nodeId = string.Empty;
            var treeListEventArgs = e as NodeEventArgs;
            if (treeListEventArgs != null)
            {
                // Collapse only updates the toggle state of an existing accessible. Accessibles
                // under the collapsed node stay in the map.
                nodeId = TreeNodeAccessible.GetNodeId(treeListEventArgs.Node);
            }
            else
            {
                var treeNodeEventArgs = e as TreeViewEventArgs;
                if (treeNodeEventArgs != null && treeNodeEventArgs.Action == TreeViewAction.Collapse)
                {
                    nodeId = TreeNodeAccessible.GetNodeId(treeNodeEventArgs.Node);
                }
            }

            // RaiseAutomationPropertyChangedEvent when collapse, but there is nobody listened this event
            if (!UIASupport.IsUIARecordingEnabled)
                return;

            if (_nodeIdAccessibleDic.TryGetValue(nodeId, out var uiaNode))
            {
                uiaNode.RaiseAutomationPropertyChangedEvent(30086, uiaNode.ToggleState, ToggleState.ToggleState_Off);
                uiaNode.ToggleState = ToggleState.ToggleState_Off;
            }
        }

        /// <summary>
        /// Returns null when no accessible exists for the node yet, for example when its parent has
        /// never been expanded.
        /// </summary>
        private TreeNodeAccessible _GetNodeAccessible(TreeListNode node)
        {
            var nodeId = TreeNodeAccessible.GetNodeId(node);
            if (_nodeIdAccessibleDic.TryGetValue(nodeId, out var uiaNode))
                return uiaNode;
            return null;
        }
    }
}
