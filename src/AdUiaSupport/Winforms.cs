using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Autodesk.AdUiaSupport.Winforms
{
    /// <summary>
    /// Maps that UiaAccessibleFactory reads: accessible roles to accessible types, and control type names to roles
    /// </summary>
    public interface IUiaAccessibleProvider
    {
        IEnumerable<(AccessibleRole Role, Type AccessibleType)> GetRoleToTypeMap();

        IEnumerable<(string ControlTypeName, AccessibleRole Role)> GetTypeToRoleMap();
    }

    /// <summary>
    /// Roles of the WinForms controls whose own role doesn't tell them apart
    /// </summary>
    internal class WinformsUiaAccessibleProvider : IUiaAccessibleProvider
    {
        public IEnumerable<(AccessibleRole Role, Type AccessibleType)> GetRoleToTypeMap()
        {
            yield break;
        }

        public IEnumerable<(string ControlTypeName, AccessibleRole Role)> GetTypeToRoleMap()
        {
            yield return ("TreeView", AccessibleRole.Outline);
            yield return ("TabControl", AccessibleRole.PageTabList);
            yield return ("TabPage", AccessibleRole.PageTab);
        }
    }
}
