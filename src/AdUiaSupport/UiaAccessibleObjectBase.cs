/*
 * Core of the accessibility layer: a base provider that links itself into a tree of Children, a
 * registry of control accessibles keyed by window handle, and a factory that picks accessible
 * types from maps supplied by the IUiaAccessibleProvider classes of this assembly.
 * CreateChildControlAccessible walks the control tree; for each control the factory works out a
 * role, maps it to an accessible type, constructs that type, which attaches it to its parent, and
 * registers it by handle. Disposing a control takes its accessible out of the registry and out of
 * its parent. Properties are answered from the owning control, and roles become control type
 * numbers through AccessibleRoleControlTypeMap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AdUiaSupport.Winforms;
using UIA;
using UIAutomationCore;

namespace Autodesk.AdUiaSupport
{
    /// <summary>
    /// UI Automation provider of a control, or of an item inside one (VirtualItem), whose Owner is the control that holds it
    /// </summary>
    public class UiaAccessibleObjectBase : IRawElementProviderSimple
    {
        /// <summary>
        /// Construction alone links the new accessible into its parent's Children; no separate add
        /// is needed.
        /// </summary>
        public UiaAccessibleObjectBase(Control owner, UiaAccessibleObjectBase parent)
        {
            Owner = owner;
            Parent = parent;
            parent?.Children.Add(this);
            // A virtual item accessible shares its parent's Owner, so it is also unhooked when
            // that control is disposed.
            owner.Disposed += RemoveAccessible;
        }

        public Control Owner { get; }

        public UiaAccessibleObjectBase Parent { get; }

        public AccessibleRole Role { get; set; }

        public List<UiaAccessibleObjectBase> Children { get; } = new List<UiaAccessibleObjectBase>();

        public virtual object VirtualItem { get; set; }

        public ProviderOptions ProviderOptions => ProviderOptions.ProviderOptions_ServerSideProvider;

        public IRawElementProviderSimple HostRawElementProvider => null;

        public virtual object GetPattern(int patternId)
        {
            return null;
        }

        public virtual UiaRect GetRect()
        {
            // A control without a parent keeps Bounds as they are; otherwise its parent-relative
            // Bounds become screen coordinates. For example, (0, 30) inside a form whose client
            // area starts at screen (100, 150) becomes (100, 180).
            var bounds = Owner.Parent == null ? Owner.Bounds : Owner.Parent.RectangleToScreen(Owner.Bounds);
            return new UiaRect { left = bounds.X, top = bounds.Y, width = bounds.Width, height = bounds.Height };
        }

        public object GetPatternProvider(int patternId)
        {
            return GetPattern(patternId);
        }

        /// <summary>
        /// Any property id not listed here returns null.
        /// </summary>
        public object GetPropertyValue(int propertyId)
        {
            switch (propertyId)
            {
                case 30001:
                    var rect = GetRect();
                    return new[] { rect.left, rect.top, rect.width, rect.height };
                case 30003:
                    return GetControlTypeCore();
                case 30005:
                    return GetNameCore();
                case 30011:
                    return GetControlId();
                case 30012:
                    return GetClassNameCore();
                default:
                    return null;
            }
        }

        public void RaiseAutomationEvent(int eventId)
        {
            UiaCore.UiaRaiseAutomationEvent(this, eventId);
        }

        public void RaiseAutomationPropertyChangedEvent(int propertyId, object oldValue, object newValue)
        {
            UiaCore.UiaRaiseAutomationPropertyChangedEvent(this, propertyId, oldValue, newValue);
        }

        protected virtual string GetControlId()
        {
            return Owner.Name;
        }

        protected virtual int GetControlTypeCore()
        {
            return AccessibleRoleControlTypeMap.GetControlType(Role);
        }

        protected virtual string GetClassNameCore()
        {
            return Owner.GetType().Name;
        }

        protected virtual string GetNameCore()
        {
            // A non-empty AccessibleName takes precedence over the control's Text.
            return string.IsNullOrEmpty(Owner.AccessibleName) ? Owner.Text : Owner.AccessibleName;
        }

        protected virtual void RemoveAccessible(object sender, EventArgs e)
        {
            // Removes every handle that maps to this accessible before detaching it from the
            // parent.
            UiaObjectAccessor.Forget(this);
            Parent?.Children.Remove(this);
        }
    }

    public static class UiaObjectAccessor
    {
        private static readonly Dictionary<IntPtr, UiaAccessibleObjectBase> _accessibles = new Dictionary<IntPtr, UiaAccessibleObjectBase>();

        public static UiaAccessibleObjectBase TryGetAccessible(IntPtr handle)
        {
            // Returns null for a handle that has no registered accessible.
            _accessibles.TryGetValue(handle, out var accessible);
            return accessible;
        }

        /// <summary>
        /// Create accessibles for the child controls of owner recursively, under parent where a child has none
        /// </summary>
        public static void CreateChildControlAccessible(Control owner, UiaAccessibleObjectBase parent)
        {
            // Reading child.Handle creates the child's window handle if it does not exist yet.
            foreach (Control child in owner.Controls)
            {
                // An accessible already registered for the handle is reused, so calling this twice
                // does not build duplicates.
                var accessible = TryGetAccessible(child.Handle) ?? UiaAccessibleFactory.CreateAccessible(child, parent);
                // When a child's role maps to no type, its own children attach to the nearest
                // ancestor's accessible instead. For example, an unmapped panel under the form
                // passes the form-level parent on to its children.
                CreateChildControlAccessible(child, accessible ?? parent);
            }
        }

        /// <summary>
        /// Run method later on the thread that owns the controls, UIA calls come in on other threads
        /// </summary>
        public static void InvokeAsync(Action method)
        {
            // Needs at least one registered accessible, because First throws on an empty registry;
            // BeginInvoke posts the call and returns without waiting for it.
            _accessibles.Values.First().Owner.BeginInvoke(method);
        }

        internal static void Register(IntPtr handle, UiaAccessibleObjectBase accessible)
        {
            // The indexer replaces any accessible already registered for the same handle.
            _accessibles[handle] = accessible;
        }

        internal static void Forget(UiaAccessibleObjectBase accessible)
        {
            // The matching keys are copied with ToList first, because removing entries while
            // enumerating the dictionary would throw.
            foreach (var handle in _accessibles.Where(pair => pair.Value == accessible).Select(pair => pair.Key).ToList())
            {
                _accessibles.Remove(handle);
            }
        }
    }

    public static class UiaAccessibleFactory
    {
        /// <summary>
        /// Built once by reflection over this assembly; passing true lets Activator use non-public
        /// constructors, so internal providers such as WinformsUiaAccessibleProvider are included.
        /// </summary>
        private static readonly List<IUiaAccessibleProvider> _providers = typeof(UiaAccessibleFactory).Assembly.GetTypes()
            .Where(type => type.IsClass && typeof(IUiaAccessibleProvider).IsAssignableFrom(type))
            .Select(type => (IUiaAccessibleProvider)Activator.CreateInstance(type, true))
            .ToList();

        /// <summary>
        /// Create the accessible of the type that a provider maps the control's role to, null where none is mapped
        /// </summary>
        public static UiaAccessibleObjectBase CreateAccessible(Control control, UiaAccessibleObjectBase parent)
        {
            var role = _GetRole(control);
            // The first matching entry wins, in the order the providers were found; with no match,
            // FirstOrDefault gives a default tuple whose AccessibleType is null.
            var accessibleType = _providers.SelectMany(provider => provider.GetRoleToTypeMap()).FirstOrDefault(map => map.Role == role).AccessibleType;
            if (accessibleType == null)
                return null;

            // The chosen type must have a constructor taking (Control, UiaAccessibleObjectBase);
            // Role is set only afterwards, so the constructor cannot see it.
            var accessible = (UiaAccessibleObjectBase)Activator.CreateInstance(accessibleType, control, parent);
            accessible.Role = role;
            UiaObjectAccessor.Register(control.Handle, accessible);
            return accessible;
        }

        public static T CreateVirtualItemAccessible<T>(object item, UiaAccessibleObjectBase parent, AccessibleRole role) where T : UiaAccessibleObjectBase
        {
            // The item accessible shares the parent's Owner and is not registered by handle, so it
            // can be reached only through its parent's Children.
            var accessible = (T)Activator.CreateInstance(typeof(T), parent.Owner, parent);
            accessible.Role = role;
            accessible.VirtualItem = item;
            return accessible;
        }

        /// <summary>
        /// Role of a control: a provider's entry for its type or a base type, else its AccessibleRole, else its accessibility object's
        /// </summary>
        private static AccessibleRole _GetRole(Control control)
        {
            // Types are matched by their simple name, walking from the control's own type up
            // through its base types, so the most derived match wins. For example, a class MyTree
            // deriving from TreeView finds no entry for MyTree and then gets Outline from
            // TreeView.
            var typeToRole = _providers.SelectMany(provider => provider.GetTypeToRoleMap()).ToList();
            for (var type = control.GetType(); type != null; type = type.BaseType)
            {
                foreach (var map in typeToRole)
                {
                    if (map.ControlTypeName == type.Name)
                        return map.Role;
                }
            }

            // Only an explicitly set AccessibleRole is used; Default falls through to the role
            // that WinForms reports.
            if (control.AccessibleRole != AccessibleRole.Default)
                return control.AccessibleRole;

            return control.AccessibilityObject.Role;
        }
    }

    public static class AccessibleRoleControlTypeMap
    {
        /// <summary>
        /// Any role not listed here gets the fallback control type 50033.
        /// </summary>
        public static int GetControlType(AccessibleRole role)
        {
            switch (role)
            {
                case AccessibleRole.PushButton:
                    return 50000;
                case AccessibleRole.PageTabList:
                    return 50018;
                case AccessibleRole.PageTab:
                    return 50019;
                case AccessibleRole.ToolBar:
                    return 50021;
                case AccessibleRole.Outline:
                    return 50023;
                case AccessibleRole.OutlineItem:
                    return 50024;
                default:
                    return 50033;
            }
        }
    }
}

namespace Autodesk.UiaSupport
{
    public static class UIASupport
    {
        /// <summary>
        /// Set by the program that records, the accessibles raise their recording events only while it is true
        /// </summary>
        public static bool IsUIARecordingEnabled { get; set; }
    }
}
