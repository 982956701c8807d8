/*
 * Builds UI Automation accessible objects for tab controls, their pages and docked toolbars,
 * handling both WinForms and DevExpress controls. A tab control accessible listens for the owner's
 * selection change and finds the newly selected page's accessible by window handle. It refreshes
 * that page's children and, when recording is on, reports the selection. A page accessible selects
 * itself by setting the parent control's selected page, and it answers item-container lookups. A
 * toolbar accessible creates one virtual button accessible per pushbutton child; each button
 * clicks its bar item link on Invoke and raises the Invoked event whenever the item is clicked.
 */
using System;
using System.Windows.Forms;
using AdUiaSupport.Uia;
using Autodesk.AdUiaSupport;
using Autodesk.AdUiaSupport.Uia;
using Autodesk.UiaSupport;
using UIA;

namespace Autodesk.DevExpressUiaSupport
{
    /// <summary>
    /// Only one page can be selected at a time, so multiple selection is turned off.
    /// </summary>
    public class TabControlAccessible : SelectionAccessible
    {
        public TabControlAccessible(Control owner, UiaAccessibleObjectBase parent)
            : base(owner, parent)
        {
            this.CanMutipleSelection = false;
            // The owner must be a WinForms TabControl or a DevExpress XtraTabControl; any other
            // type makes the cast in the else branch throw.
            if (owner is TabControl tabControl)
            {
                tabControl.SelectedIndexChanged += this.OnUiaSelectedItemChangeEvent;
            }
            else
            {
                ((DevExpress.XtraTab.XtraTabControl)owner).SelectedPageChanged += this.OnUiaSelectedItemChangeEvent;
            }
        }

        protected override void OnUiaSelectedItemChangeEvent(object sender, EventArgs e)
        {
            var tab = this.Owner as TabControl;
            // When no page is selected, the handle is IntPtr.Zero.
            IntPtr handle;
            if (tab != null)
            {
                handle = tab.SelectedTab?.Handle ?? IntPtr.Zero;
            }
            else
            {
                handle = ((DevExpress.XtraTab.XtraTabControl)this.Owner).SelectedTabPage?.Handle ?? IntPtr.Zero;
            }

            var selectedTabpage = UiaObjectAccessor.TryGetAccessible(handle);
            if (selectedTabpage != null)
            {
                // The page's child accessibles are rebuilt before the recording check, so this
                // refresh runs even when recording is off.
                if (selectedTabpage.Owner != null)
                {
                    UiaObjectAccessor.CreateChildControlAccessible(selectedTabpage.Owner, selectedTabpage);
                }

                if (!UIASupport.IsUIARecordingEnabled)
                {
                    return;
                }

                // Updates the container's selection first, then raises ElementSelected from the
                // page itself.
                if (selectedTabpage is SelectionItemAccessible tabPageAccessible)
                {
                    this.OnSelectionChanged(tabPageAccessible);
                    tabPageAccessible.RaiseAutomationEvent((int)UIA_EventIds.UIA_SelectionItem_ElementSelectedEventId);
                }
            }
        }
    }

    public class TabPageAccessible : SelectionItemAccessible, IItemContainerProvider
    {
        public TabPageAccessible(Control owner, UiaAccessibleObjectBase parent)
            : base(owner, parent)
        {
        }

        /// <summary>
        /// Returns this object for the ItemContainer pattern, because the class implements
        /// IItemContainerProvider directly. Every other pattern id falls through to the base class.
        /// </summary>
        public override object GetPattern(int patternId)
        {
            if (patternId == (int)UIA_PatternIds.UIA_ItemContainerPatternId)
            {
                return this;
            }

            return base.GetPattern(patternId);
        }

        /// <summary>
        /// Assumes the parent accessible's owner is the matching tab control type. An owner that is
        /// neither page type leaves the selection unchanged.
        /// </summary>
        public override void Select()
        {
            if (this.Owner is TabPage tabPage)
            {
                (this.Parent.Owner as TabControl).SelectedTab = tabPage;
            }
            else
            {
                if (this.Owner is DevExpress.XtraTab.XtraTabPage xtraTabPage)
                {
                    (this.Parent.Owner as DevExpress.XtraTab.XtraTabControl).SelectedTabPage = xtraTabPage;
                }
            }
        }

        public IRawElementProviderSimple FindItemByProperty(IRawElementProviderSimple pStartAfter, int propertyId, object Value)
        {
            return ItemContainerAccessible.SFindItemByProperty(this, pStartAfter, propertyId, Value);
        }
    }

    public class ToolBarAccessible : ItemContainerAccessible
    {
        public ToolBarAccessible(Control owner, UiaAccessibleObjectBase parent)
            : base(owner, parent)
        {
            // Pushbutton children from the control's MSAA tree are paired with bar item links by
            // matching the accessible Description against each item's Hint. Owners of any other
            // type get no child items.
            if (owner is DevExpress.XtraBars.Controls.DockedBarControl barcontrol)
            {
                var accessibilityObject = barcontrol.AccessibilityObject;
                var childCount = accessibilityObject.GetChildCount();
                for (int i = 0; i < childCount; i++)
                {
                    var item = accessibilityObject.GetChild(i);
                    if (item.Role == AccessibleRole.PushButton)
                    {
                        DevExpress.XtraBars.BarItemLink dexpressbutton = _GetItemByName(barcontrol, item.Description);
                        UiaAccessibleFactory.CreateVirtualItemAccessible<ToolBarInvokeItemAccessible>(dexpressbutton, this, AccessibleRole.PushButton);
                    }
                }
            }
        }

        /// <summary>
        /// Searches only the visible links and returns the first whose hint equals the name, so
        /// when hints are duplicated the first link wins. Returns null when nothing matches.
        /// </summary>
        private DevExpress.XtraBars.BarItemLink _GetItemByName(DevExpress.XtraBars.Controls.DockedBarControl barcontrol, string name)
        {
            foreach (DevExpress.XtraBars.BarItemLink item in barcontrol.VisibleLinks)
            {
                if (item.Item.Hint == name)
                {
                    return item;
                }
            }
            return null;
        }
    }

    public class ToolBarInvokeItemAccessible : ButtonAccessible
    {
        public ToolBarInvokeItemAccessible(Control owner, UiaAccessibleObjectBase parent)
            : base(owner, parent)
        {
        }

        public override object VirtualItem
        {
            get { return base.VirtualItem; }
            // Only the first assignment of a BarItemLink takes effect, and later assignments, or
            // values of other types, are ignored. This keeps the ItemClick handler from being
            // attached more than once.
            set
            {
                if (this.VirtualItem == null)
                {
                    var barItem = value as DevExpress.XtraBars.BarItemLink;
                    if (barItem != null)
                    {
                        barItem.Item.ItemClick += this._OnBarButtonItemMouseClickedEvent;
                        base.VirtualItem = barItem;
                    }
                }
            }
        }

        public override void Invoke()
        {
            // The click is wrapped in UiaObjectAccessor.InvokeAsync rather than run inline. A
            // click that raises ItemClick goes through the same handler as a user click.
            UiaObjectAccessor.InvokeAsync(() =>
            {
                var dexpressbtn = this.VirtualItem as DevExpress.XtraBars.BarItemLink;
                dexpressbtn?.Item.PerformClick();
            });
        }

        /// <summary>
        /// The item's hint serves as the control id, the same text used to find the link; it is
        /// empty when no link is bound.
        /// </summary>
        protected override string GetControlId()
        {
            var dexpressbtn = this.VirtualItem as DevExpress.XtraBars.BarItemLink;
            if (dexpressbtn != null)
            {
                return dexpressbtn.Item.Hint;
            }

            return string.Empty;
        }

        /// <summary>
        /// Uses the link's screen bounds, so the rectangle is already in screen coordinates.
        /// </summary>
        public override UiaRect GetRect()
        {
            var dexpressbtn = this.VirtualItem as DevExpress.XtraBars.BarItemLink;
            if (dexpressbtn != null)
            {
                return new UiaRect
                {
                    top = dexpressbtn.ScreenBounds.Y,
                    left = dexpressbtn.ScreenBounds.X,
                    width = dexpressbtn.ScreenBounds.Width,
                    height = dexpressbtn.ScreenBounds.Height
                };
            }
            return base.GetRect();
        }

        private void _OnBarButtonItemMouseClickedEvent(object sender, EventArgs e)
        {
            // Only ItemClickEventArgs raise the Invoked event; other argument types are ignored.
            if (e is DevExpress.XtraBars.ItemClickEventArgs)
            {
                base.RaiseAutomationEvent((int)UIA_EventIds.UIA_Invoke_InvokedEventId);
            }
        }
    }
}
