// Stand-in for DevExpress WinForms (XtraTreeList, XtraTab, XtraBars), which no registry here serves:
// plain controls with the members that the providers, the example and the tests use; no painting, editing or scrolling.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;

namespace DevExpress.XtraTreeList
{
    /// <summary>
    /// Only four hit kinds; DevExpress's HitInfoType has many more, such as expand buttons and
    /// empty space, so points it would classify otherwise come back here as Cell, RowIndicator or
    /// None.
    /// </summary>
    public enum HitInfoType
    {
        None,
        Column,
        RowIndicator,
        Cell,
    }

    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(TreeListNode node)
        {
            Node = node;
        }

        public TreeListNode Node { get; }
    }

    public class NodeChangedEventArgs : NodeEventArgs
    {
        public NodeChangedEventArgs(TreeListNode node)
            : base(node)
        {
        }
    }

    public class CellValueChangedEventArgs : NodeEventArgs
    {
        public CellValueChangedEventArgs(TreeListNode node, TreeListColumn column, object value)
            : base(node)
        {
            Column = column;
            Value = value;
        }

        public TreeListColumn Column { get; }

        public object Value { get; }
    }

    public class TreeListHitInfo
    {
        public HitInfoType HitInfoType { get; internal set; }

        public TreeListNode Node { get; internal set; }

        public TreeListColumn Column { get; internal set; }
    }

    public class TreeList : Control
    {
        private readonly TreeListViewInfo _viewInfo;
        private int _nextNodeId;

        public TreeList()
        {
            AccessibleRole = AccessibleRole.Outline;
            _viewInfo = new TreeListViewInfo(this);
        }

        public event EventHandler<NodeChangedEventArgs> NodeChanged;

        public event EventHandler<NodeEventArgs> AfterExpand;

        public event EventHandler<NodeEventArgs> AfterCollapse;

        public event EventHandler<CellValueChangedEventArgs> CellValueChanged;

        public TreeListColumnCollection Columns { get; } = new TreeListColumnCollection();

        /// <summary>
        /// Every column is visible here, in the order it was added; in DevExpress this list holds
        /// only the visible columns, sorted by VisibleIndex.
        /// </summary>
        public List<TreeListColumn> VisibleColumns => Columns;

        public TreeListNodes Nodes { get; } = new TreeListNodes();

        /// <summary>
        /// Layout of the columns and the shown rows, laid out anew each time it is read
        /// </summary>
        public TreeListViewInfo ViewInfo
        {
            get
            {
                _viewInfo.CalcViewInfo();
                return _viewInfo;
            }
        }

        /// <summary>
        /// Append a node whose cell values, one per column, are nodeData
        /// </summary>
        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode)
        {
            var node = new TreeListNode(_nextNodeId++, this, parentNode);
            var values = (object[])nodeData;
            for (var index = 0; index < values.Length; index++)
            {
                node.CellValues[Columns[index]] = values[index];
            }

            (parentNode == null ? Nodes : parentNode.Nodes).Add(node);
            NodeChanged?.Invoke(this, new NodeChangedEventArgs(node));
            return node;
        }

        public TreeListNode FindNodeByID(int nodeID)
        {
            return GetNodes(Nodes, false).FirstOrDefault(node => node.Id == nodeID);
        }

        /// <summary>
        /// Only expands the ancestors; DevExpress's MakeNodeVisible also scrolls the tree so that
        /// the node's row is in view.
        /// </summary>
        public void MakeNodeVisible(TreeListNode node)
        {
            for (var parent = node.ParentNode; parent != null; parent = parent.ParentNode)
            {
                parent.Expand();
            }
        }

        /// <summary>
        /// DevExpress scrolls horizontally to bring the column into view; this body does nothing.
        /// </summary>
        public void MakeColumnVisible(TreeListColumn column)
        {
            // Every column is shown, there is nothing to scroll
        }

        public void SetRowCellValue(TreeListNode node, TreeListColumn column, object value)
        {
            node.CellValues[column] = value;
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(node, column, value));
        }

        public TreeListHitInfo CalcHitInfo(Point point)
        {
            var viewInfo = ViewInfo;
            var hitInfo = new TreeListHitInfo { Column = Columns.FirstOrDefault(column => viewInfo.ColumnsInfo[column].Bounds.Contains(point)) };
            if (hitInfo.Column != null)
            {
                hitInfo.HitInfoType = HitInfoType.Column;
                return hitInfo;
            }

            var row = viewInfo.RowsInfo.Items.Values.FirstOrDefault(rowInfo => rowInfo.Bounds.Contains(point));
            if (row != null)
            {
                hitInfo.Node = row.Node;
                hitInfo.Column = row.Cells.FirstOrDefault(cell => cell.Bounds.Contains(point))?.Column;
                hitInfo.HitInfoType = hitInfo.Column != null ? HitInfoType.Cell
                    : point.X < viewInfo.ViewRects.IndicatorWidth ? HitInfoType.RowIndicator : HitInfoType.None;
            }

            return hitInfo;
        }

        /// <summary>
        /// The nodes in tree order, only those under expanded nodes when shownOnly
        /// </summary>
        internal static IEnumerable<TreeListNode> GetNodes(TreeListNodes nodes, bool shownOnly)
        {
            foreach (var node in nodes)
            {
                yield return node;
                if (node.Expanded || !shownOnly)
                {
                    foreach (var child in GetNodes(node.Nodes, shownOnly))
                    {
                        yield return child;
                    }
                }
            }
        }

        internal void RaiseExpandedChanged(TreeListNode node)
        {
            (node.Expanded ? AfterExpand : AfterCollapse)?.Invoke(this, new NodeEventArgs(node));
        }
    }
}

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListColumn
    {
        public string Caption { get; set; }

        public int Width { get; set; } = 75;

        public int AbsoluteIndex { get; internal set; }

        public int VisibleIndex { get; internal set; }
    }

    public class TreeListColumnCollection : List<TreeListColumn>
    {
        public TreeListColumn Add()
        {
            var column = new TreeListColumn { AbsoluteIndex = Count, VisibleIndex = Count };
            Add(column);
            return column;
        }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNodes : List<TreeListNode>
    {
    }

    public class TreeListNode
    {
        internal TreeListNode(int id, TreeList treeList, TreeListNode parentNode)
        {
            Id = id;
            TreeList = treeList;
            ParentNode = parentNode;
        }

        public int Id { get; }

        public TreeList TreeList { get; }

        public TreeListNode ParentNode { get; }

        public TreeListNodes Nodes { get; } = new TreeListNodes();

        public bool Expanded { get; private set; }

        internal Dictionary<TreeListColumn, object> CellValues { get; } = new Dictionary<TreeListColumn, object>();

        public void Expand()
        {
            _SetExpanded(true);
        }

        public void Collapse()
        {
            _SetExpanded(false);
        }

        public string GetDisplayText(TreeListColumn column)
        {
            CellValues.TryGetValue(column, out var value);
            return Convert.ToString(value);
        }

        private void _SetExpanded(bool expanded)
        {
            if (Expanded != expanded)
            {
                Expanded = expanded;
                TreeList.RaiseExpandedChanged(this);
            }
        }
    }
}

namespace DevExpress.XtraTreeList.ViewInfo
{
    /// <summary>
    /// Layout of a TreeList: the column headers across the top, the row indicators down the left,
    /// the columns left to right by their widths, the shown rows one under another in tree order
    /// </summary>
    public class TreeListViewInfo
    {
        private const int _rowHeight = 18;
        private readonly TreeList _treeList;

        internal TreeListViewInfo(TreeList treeList)
        {
            _treeList = treeList;
        }

        public InfoCollection<TreeListNode, RowInfo> RowsInfo { get; } = new InfoCollection<TreeListNode, RowInfo>();

        public InfoCollection<TreeListColumn, ColumnInfo> ColumnsInfo { get; } = new InfoCollection<TreeListColumn, ColumnInfo>();

        public TreeListViewRects ViewRects { get; } = new TreeListViewRects();

        public int ColumnPanelHeight => 20;

        public void CalcViewInfo()
        {
            ColumnsInfo.Items.Clear();
            RowsInfo.Items.Clear();
            var left = ViewRects.IndicatorWidth;
            foreach (var column in _treeList.VisibleColumns)
            {
                ColumnsInfo.Items[column] = new ColumnInfo { Bounds = new Rectangle(left, 0, column.Width, ColumnPanelHeight) };
                left += column.Width;
            }

            var top = ColumnPanelHeight;
            foreach (var node in TreeList.GetNodes(_treeList.Nodes, true))
            {
                var row = new RowInfo { Node = node, Bounds = new Rectangle(0, top, left, _rowHeight) };
                foreach (var column in _treeList.VisibleColumns)
                {
                    var header = ColumnsInfo[column].Bounds;
                    row.Cells.Add(new CellInfo { Column = column, Bounds = new Rectangle(header.X, top, header.Width, _rowHeight) });
                }

                RowsInfo.Items[node] = row;
                top += _rowHeight;
            }
        }
    }

    public class TreeListViewRects
    {
        public int IndicatorWidth => 15;
    }

    public class InfoCollection<TKey, TInfo> where TInfo : class
    {
        internal Dictionary<TKey, TInfo> Items { get; } = new Dictionary<TKey, TInfo>();

        /// <summary>
        /// Null where the key isn't shown
        /// </summary>
        public TInfo this[TKey key] => Items.TryGetValue(key, out var info) ? info : null;
    }

    public class ColumnInfo
    {
        public Rectangle Bounds { get; internal set; }
    }

    public class CellInfo
    {
        public TreeListColumn Column { get; internal set; }

        public Rectangle Bounds { get; internal set; }
    }

    public class RowInfo
    {
        public TreeListNode Node { get; internal set; }

        public Rectangle Bounds { get; internal set; }

        public List<CellInfo> Cells { get; } = new List<CellInfo>();

        public CellInfo this[TreeListColumn column] => Cells.FirstOrDefault(cell => cell.Column == column);
    }
}

namespace DevExpress.XtraTab
{
    public class XtraTabControl : Control
    {
        private XtraTabPage _selectedTabPage;

        public XtraTabControl()
        {
            AccessibleRole = AccessibleRole.PageTabList;
            TabPages = new XtraTabPageCollection(this);
        }

        /// <summary>
        /// A plain EventHandler given EventArgs.Empty; DevExpress raises it with
        /// TabPageChangedEventArgs, which carry the previous and the new page.
        /// </summary>
        public event EventHandler SelectedPageChanged;

        public XtraTabPageCollection TabPages { get; }

        /// <summary>
        /// Shows the selected page and hides the others
        /// </summary>
        public XtraTabPage SelectedTabPage
        {
            get
            {
                return _selectedTabPage;
            }
            set
            {
                if (_selectedTabPage != value)
                {
                    _selectedTabPage = value;
                    foreach (var page in TabPages)
                    {
                        page.Visible = page == value;
                    }

                    SelectedPageChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }

    public class XtraTabPage : Control
    {
        public XtraTabPage()
        {
            Dock = DockStyle.Fill;
        }
    }

    public class XtraTabPageCollection : Collection<XtraTabPage>
    {
        private readonly XtraTabControl _tabControl;

        internal XtraTabPageCollection(XtraTabControl tabControl)
        {
            _tabControl = tabControl;
        }

        protected override void InsertItem(int index, XtraTabPage item)
        {
            base.InsertItem(index, item);
            _tabControl.Controls.Add(item);
            if (_tabControl.SelectedTabPage == null)
            {
                _tabControl.SelectedTabPage = item;
            }
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            _tabControl.Controls.Clear();
            _tabControl.SelectedTabPage = null;
        }
    }
}

namespace DevExpress.XtraBars
{
    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link)
        {
            Item = item;
            Link = link;
        }

        public BarItem Item { get; }

        public BarItemLink Link { get; }
    }

    public class BarItem
    {
        public event EventHandler<ItemClickEventArgs> ItemClick;

        public string Caption { get; set; }

        public string Hint { get; set; }

        internal BarItemLink Link { get; set; }

        public void PerformClick()
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, Link));
        }
    }

    public class BarButtonItem : BarItem
    {
    }

    public class BarItemLink
    {
        private readonly Controls.DockedBarControl _bar;

        internal BarItemLink(Controls.DockedBarControl bar, BarItem item)
        {
            _bar = bar;
            Item = item;
        }

        public BarItem Item { get; }

        /// <summary>
        /// Square links side by side in the bar, in screen coordinates
        /// </summary>
        public Rectangle ScreenBounds
        {
            get
            {
                var size = _bar.ClientSize.Height;
                return _bar.RectangleToScreen(new Rectangle(_bar.VisibleLinks.IndexOf(this) * size, 0, size, size));
            }
        }
    }
}

namespace DevExpress.XtraBars.Controls
{
    public class DockedBarControl : Control
    {
        public DockedBarControl()
        {
            AccessibleRole = AccessibleRole.ToolBar;
        }

        public List<BarItemLink> VisibleLinks { get; } = new List<BarItemLink>();

        public BarItemLink AddItem(BarItem item)
        {
            var link = new BarItemLink(this, item);
            item.Link = link;
            VisibleLinks.Add(link);
            return link;
        }

        protected override AccessibleObject CreateAccessibilityInstance()
        {
            return new BarAccessibleObject(this);
        }

        /// <summary>
        /// A push button child per visible link, described by its item's hint
        /// </summary>
        private class BarAccessibleObject : ControlAccessibleObject
        {
            private readonly DockedBarControl _bar;

            public BarAccessibleObject(DockedBarControl bar)
                : base(bar)
            {
                _bar = bar;
            }

            public override int GetChildCount()
            {
                return _bar.VisibleLinks.Count;
            }

            public override AccessibleObject GetChild(int index)
            {
                return new LinkAccessibleObject(_bar.VisibleLinks[index].Item);
            }
        }

        private class LinkAccessibleObject : AccessibleObject
        {
            private readonly BarItem _item;

            public LinkAccessibleObject(BarItem item)
            {
                _item = item;
            }

            public override AccessibleRole Role => AccessibleRole.PushButton;

            public override string Description => _item.Hint;
        }
    }
}
