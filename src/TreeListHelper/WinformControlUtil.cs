/*
 * Converts tree-list row and column indexes into a screen point at the center of a row indicator,
 * a column header or a cell. It scrolls the target into view first and reads the control's freshly
 * recalculated layout. A type test and an event-kind enum sit alongside.
 */
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.DevExpressUiaSupport
{
    public static class WinformControlUtil
    {
        /// <summary>
        /// The is test is also true for subclasses of TreeList.
        /// </summary>
        public static bool IsXtraTreeList(Control control)
        {
            return control is TreeList;
        }

        /// <summary>
        /// An index of -1 means "not given". The row is looked up by node ID and the column by
        /// AbsoluteIndex. Any lookup that fails throws ArgumentException. A control that is not a
        /// TreeList gets (-1, -1), which is not a screen point.
        /// </summary>
        public static Point GetTreeListNodeCenterPosition(this Control control, int idxRow, int idxColumn)
        {
            var treeListControl = control as TreeList;
            if (treeListControl != null)
            {
                var offsetX = 0;
                var offsetY = 0;
                // With both indexes at -1 the offsets stay 0, so the result is the control's
                // client origin mapped to the screen.
                if (idxColumn != -1 || idxRow != -1)
                {
                    if (idxColumn == -1)
                    {
                        var targetNode = treeListControl.FindNodeByID(idxRow);
                        if (targetNode == null)
                        {
                            throw new ArgumentException("wrong arguements");
                        }

                        // The node is made visible before CalcViewInfo, then the view info is
                        // read. Without this order RowsInfo can lack the row or hold stale bounds.
                        treeListControl.MakeNodeVisible(targetNode);

                        treeListControl.ViewInfo.CalcViewInfo();
                        var targetNodeInfo = treeListControl.ViewInfo.RowsInfo[targetNode];
                        if (targetNodeInfo == null)
                        {
                            throw new ArgumentException("wrong arguements");
                        }

                        // Gives a point on the row indicator. For example, a row at X=0, Y=40,
                        // Height=20 with an indicator width of 14 gives (7, 50) before
                        // PointToScreen.
                        offsetX = targetNodeInfo.Bounds.X + (treeListControl.ViewInfo.ViewRects.IndicatorWidth / 2);
                        offsetY = targetNodeInfo.Bounds.Y + (targetNodeInfo.Bounds.Height / 2);
                    }
                    else if (idxRow == -1)
                    {
                        TreeListColumn targetColumn = null;
                        foreach (TreeListColumn column in treeListControl.Columns)
                        {
                            if (column.AbsoluteIndex == idxColumn)
                            {
                                targetColumn = column;
                                break;
                            }
                        }

                        if (targetColumn == null)
                        {
                            throw new ArgumentException("wrong arguements");
                        }

                        treeListControl.MakeColumnVisible(targetColumn);

                        treeListControl.ViewInfo.CalcViewInfo();
                        var targetColumnInfo = treeListControl.ViewInfo.ColumnsInfo[targetColumn];
                        if (targetColumnInfo == null)
                        {
                            throw new ArgumentException("wrong arguements");
                        }

                        // Gives the column header center. For example, a column at X=100, Width=80
                        // with a panel height of 24 gives (140, 12). Integer division truncates,
                        // so a width of 81 also gives an offset of 40.
                        offsetX = targetColumnInfo.Bounds.X + (targetColumnInfo.Bounds.Width / 2);
                        offsetY = targetColumnInfo.Bounds.Y + (treeListControl.ViewInfo.ColumnPanelHeight / 2);
                    }
                    else
                    {
                        var targetNode = treeListControl.FindNodeByID(idxRow);
                        if (targetNode == null)
                        {
                            throw new ArgumentException("wrong arguements");
                        }

                        treeListControl.MakeNodeVisible(targetNode);

                        TreeListColumn targetColumn = null;
                        foreach (TreeListColumn column in treeListControl.Columns)
                        {
                            if (column.AbsoluteIndex == idxColumn)
                            {
                                targetColumn = column;
                                break;
                            }
                        }

                        if (targetColumn == null)
                        {
                            throw new ArgumentException("wrong arguements");
                        }

                        // The row and the column are both scrolled into view before one layout
                        // pass, so that the cell info exists.
                        treeListControl.MakeColumnVisible(targetColumn);

                        treeListControl.ViewInfo.CalcViewInfo();
                        var targetNodeInfo = treeListControl.ViewInfo.RowsInfo[targetNode];
                        if (targetNodeInfo == null)
                        {
                            throw new ArgumentException("wrong arguements");
                        }

                        // The cell info comes from the row's info indexed by column, and its
                        // center is the returned point.
                        var targetColumnInfo = targetNodeInfo[targetColumn];
                        if (targetColumnInfo == null)
                        {
                            throw new ArgumentException("wrong arguements");
                        }

                        offsetX = targetColumnInfo.Bounds.X + (targetColumnInfo.Bounds.Width / 2);
                        offsetY = targetColumnInfo.Bounds.Y + (targetColumnInfo.Bounds.Height / 2);
                    }
                }

                return treeListControl.PointToScreen(new Point(offsetX, offsetY));
            }
            else
            {
                return new Point(-1, -1);
            }
        }
    }

    /// <summary>
    /// Members after None take the implicit values 1 through 5, so inserting one in the middle
    /// renumbers every later member.
    /// </summary>
    public enum TreeListEventType
    {
        None = 0,
        RowClick,
        CellClick,
        ColumnClick,
        CellTextChange,
        CellInvoke
    }
}
