/*
 * Supplies two lookup tables to the accessibility layer. The first says which accessible wrapper
 * type to build for each accessible role: tab page, tab list, outline, outline item and toolbar.
 * The second says which role to assume for a control known only by its type name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.AdUiaSupport;
using Autodesk.AdUiaSupport.Uia;
using Autodesk.AdUiaSupport.Winforms;
using UIA;

namespace Autodesk.DevExpressUiaSupport
{
    internal class DevExpressUiaAccessibleProvider : IUiaAccessibleProvider
    {
        public IEnumerable<(AccessibleRole Role, Type AccessibleType)> GetRoleToTypeMap()
        {
            yield return (AccessibleRole.PageTab, typeof(TabPageAccessible));
            yield return (AccessibleRole.PageTabList, typeof(TabControlAccessible));
            yield return (AccessibleRole.Outline, typeof(TreeControlAccessible));
            yield return (AccessibleRole.OutlineItem, typeof(TreeNodeAccessible));
            yield return (AccessibleRole.ToolBar, typeof(ToolBarAccessible));
        }

        /// <summary>
        /// Holds one entry: controls named XtraTabPage get the PageTab role, which the first table
        /// then maps to TabPageAccessible.
        /// </summary>
        public IEnumerable<(string ControlTypeName, AccessibleRole Role)> GetTypeToRoleMap()
        {
            yield return ("XtraTabPage", AccessibleRole.PageTab);
        }
    }
}
