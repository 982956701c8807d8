/*
 * Makes one tree node, either a DevExpress TreeListNode or a WinForms TreeNode held as
 * VirtualItem, into a UI Automation outline item that offers the Toggle and Value patterns. Each
 * member branches on which of the two node types is stored and uses that type's own API for
 * expansion, text and bounds. Toggle posts the expand or collapse to the UI thread and then asks
 * the parent TreeControlAccessible to create accessibles for the newly shown children. The static
 * GetNodeId builds the path ids that the parent uses as map keys and that GetControlId embeds in
 * the automation id.
 */
using Autodesk.AdUiaSupport;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using UIA;

namespace Autodesk.DevExpressUiaSupport
{
    public partial class TreeNodeAccessible : UiaAccessibleObjectBase, IValueProvider, IToggleProvider
    {
        public TreeNodeAccessible(Control owner, UiaAccessibleObjectBase parent) : base(owner, parent)
        {
        }

        public ToggleState ToggleState { get; set; }

        /// <summary>
        /// The setter only accepts a TreeListNode or a TreeNode, and it starts ToggleState from the
        /// node's current expansion. Any other value is ignored and the base item is left
        /// unchanged.
        /// </summary>
        public override object VirtualItem
        {
            get
            {
                return base.VirtualItem;
            }
            set
            {
                var node = value as TreeListNode;
                if(node != null)
                {
                    base.VirtualItem = node;
                    ToggleState = node.Expanded ? ToggleState.ToggleState_On : ToggleState.ToggleState_Off;
                    return;
                }

                var treeNode = value as TreeNode;
                if(treeNode != null)
                {
                    base.VirtualItem = treeNode;
                    ToggleState = treeNode.IsExpanded ? ToggleState.ToggleState_On : ToggleState.ToggleState_Off;
                    return;
                }
            }
        }

        public override object GetPattern(int patternId)
        {
            // This object serves as its own provider for both the Toggle and the Value pattern.
            if (patternId == (int)UIA_PatternIds.UIA_TogglePatternId)
            {
                return this;
            }
            else if (patternId == (int)UIA_PatternIds.UIA_ValuePatternId)
            {
                return this;
            }
            return base.GetPattern(patternId);
        }

        public int IsReadOnly
        {
            get
            {
                // Always reports 0, meaning not read-only.
                return 0;
            }
        }

        public string Value
        {
            get
            {
                // TreeListNode doesn't have specific Value property
                return string.Empty;
            }
        }

        ToggleState IToggleProvider.ToggleState => ToggleState;

        public void SetValue(string val)
        {
            // Only TreeList nodes can be edited. For a TreeNode the call does nothing.
            if (VirtualItem is TreeListNode)
                _TreeListNodeSetValue(val);
        }

        public void Toggle()
        {
            // DevExpress tree node operation won't trigger property changed in UI automation thread directly, causing: 
            // 1. if accessible isn't created yet, system can't find accessible
            // 2. if accessible has been created, and there is new children node under the node, can't find accessible of new node
            // Set operation to invoke UI thread, and create accessibles of the children after expanding
            UiaObjectAccessor.InvokeAsync(() =>
            {
                var node = VirtualItem as TreeListNode;
                if (node != null)
                {
                    if (node.Expanded)
                    {
                        node.Collapse();
                    }
                    else
                    {
                        node.Expand();
                        (Parent as TreeControlAccessible).CreateTreeListNodeAccessibleChildren(node.Nodes);
                    }
                }
                else
                {
                    var treeNode = VirtualItem as TreeNode;
                    if (treeNode != null)
                    {
                        if (treeNode.IsExpanded)
                        {
                            treeNode.Collapse();
                        }
                        else
                        {
                            treeNode.Expand();
                            (Parent as TreeControlAccessible).CreateTreeNodeAccessibleChildren(treeNode.Nodes);
                        }
                    }
                }
            });
        }


        public override UiaRect GetRect()
        {
            // These defaults (-1, -1 with zero size) are returned when the node has no row layout,
            // for example when it is scrolled out of view or hidden under a collapsed parent.
            UiaRect rect = new UiaRect { left = -1, top = -1, height = 0, width = 0 };

            var formNode = VirtualItem as TreeNode;
            if (formNode != null)
            {
                // TreeNode.Bounds are in the TreeView's client coordinates, so they are converted
                // to screen coordinates against that TreeView.
                rect = GetScreenRect(formNode.TreeView, formNode.Bounds);
            }
            else
            {
                var diNode = VirtualItem as TreeListNode;
                if (diNode != null)
                {
                    var treeList = diNode.TreeList;
                    if (treeList.ViewInfo.RowsInfo[diNode] != null)
                    {
                        // DevExpress column may be hidden, just use the first column
                        var col = treeList.ViewInfo.RowsInfo[diNode].Cells[0];
                        if (col != null)
                            rect = GetScreenRect(treeList, col.Bounds);
                    }
                }
            }
            return rect;
        }

        /// <summary>
        /// Walks from the node up to the root, putting each ancestor's Id in front. For example,
        /// node 7 under node 3 under root 1 gives "1-3-7". A root node gives just its own Id.
        /// </summary>
        public static string GetNodeId(TreeListNode node)
        {
            var nodeId = string.Empty;
            var nodes = new List<TreeListNode>() { node };
            for (int index = 0; index < nodes.Count; index++)
            {
                if (string.IsNullOrWhiteSpace(nodeId))
                {
                    nodeId = nodes[index].Id.ToString();
                }
                else
                {
                    nodeId = $"{nodes[index].Id}-{nodeId}";
                }

                if (nodes[index].ParentNode != null)
                {
                    nodes.Add(nodes[index].ParentNode);
                }
            }

            return nodeId;
        }

        /// <summary>
        /// Same walk as the TreeListNode overload, but it uses Index, the position among siblings.
        /// For example, the third child of the first root node gives "0-2", so the id follows the
        /// node's current position in the tree.
        /// </summary>
        public static string GetNodeId(TreeNode node)
        {
            var nodeId = string.Empty;
            var nodes = new List<TreeNode>() { node };
            for (int index = 0; index < nodes.Count; index++)
            {
                if (string.IsNullOrWhiteSpace(nodeId))
                {
                    nodeId = nodes[index].Index.ToString();
                }
                else
                {
                    nodeId = $"{nodes[index].Index}-{nodeId}";
                }

                if (nodes[index].Parent != null)
                {
                    nodes.Add(nodes[index].Parent);
                }
            }

            return nodeId;
        }

        public static UiaRect GetScreenRect(Control control, System.Drawing.Rectangle controlRect)
        {
            // Only the location is converted from client to screen coordinates. Width and height
            // are copied as they are.
            var rect = new UiaRect { left = -1, top = -1, height = 0, width = 0 };

            var point = control.PointToScreen(controlRect.Location);
            rect.left = point.X;
            rect.top = point.Y;
            rect.width = controlRect.Width;
            rect.height = controlRect.Height;
            return rect;
        }

        protected override int GetControlTypeCore()
        {
            return AccessibleRoleControlTypeMap.GetControlType(AccessibleRole.OutlineItem);
        }

        protected override string GetClassNameCore()
        {
            // Gives the runtime type name of the stored node, such as TreeListNode or TreeNode.
            return VirtualItem.GetType().Name;
        }

        protected override string GetControlId()
        {
            var id = string.Empty;

            var node = VirtualItem as TreeListNode;
            if (node != null)
            {
                // The display name and the path id are combined. For example, name "v1.2" with
                // path "1-3" becomes "v1_2_1-3" after the dot replacement below.
                id = $"{GetNameCore()}_{GetNodeId(node)}";
            }
            else
            {
                var treeNode = VirtualItem as TreeNode;
                if (treeNode != null)
                {
                    id = $"{GetNameCore()}_{GetNodeId(treeNode)}";
                }
            }

            // "." char may cause Selenium locate error
            return id.Replace(".", "_");
        }

        protected override string GetNameCore()
        {
            var node = VirtualItem as TreeListNode;
            if (node != null)
            {
                // The name is the node's display text in the first visible column.
                return node.GetDisplayText(node.TreeList.VisibleColumns[0]);
            }
            else
            {
                var treeNode = VirtualItem as TreeNode;
                if (treeNode != null)
                {
                    return treeNode.Text;
                }
            }

            return base.GetNameCore();
        }

        private CellInfo _GetCell(TreeList treeList, TreeListNode treeNode, int columnVisibleIndex)
        {
            // The cell is matched by VisibleIndex, not AbsoluteIndex. Null is returned when no
            // visible cell has that index.
            foreach (var cell in treeList.ViewInfo.RowsInfo[treeNode].Cells)
            {
                if (cell.Column.VisibleIndex == columnVisibleIndex)
                    return cell;
            }
            return null;
        }
        
        private void _TreeListNodeSetValue(string val)
        {
            // Format: "columnNumber:value"
            var columns = val.Split(':');
            if (!int.TryParse(columns[0], out int columnNumber))
                return;
            var diTreeNode = VirtualItem as TreeListNode;
            var diTreeList = diTreeNode.TreeList;
            // Scrolling the node into view first gives it row layout info, which _GetCell reads.
            diTreeList.MakeNodeVisible(diTreeNode);
            var cell = _GetCell(diTreeList, diTreeNode, columnNumber);
            string valueStr = string.Empty;
            for (int index = 1; index < columns.Length; index++)
            {
                // Each part after the first is put back with a leading ':', which restores the
                // colons that Split removed.
                valueStr += (index > 1 ? ":" : string.Empty) + columns[index];
            }
            diTreeList.SetRowCellValue(diTreeNode, cell.Column, valueStr);
        }
    }
}
