/*
 * Pattern providers that accessibles inherit: an item container that searches its children, a
 * selection container with its selectable items, and an invokable button. Each answers GetPattern
 * with itself for its own pattern id and hands any other id to the base, so a subclass that
 * overrides GetPattern must call base to keep that pattern. The selection container keeps the
 * selected items in a private list that only subclasses change, through OnSelectionChanged. Each
 * item works out IsSelected by asking its Parent for that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AdUiaSupport;
using UIA;

namespace AdUiaSupport.Uia
{
    public class ItemContainerAccessible : UiaAccessibleObjectBase, IItemContainerProvider
    {
        public ItemContainerAccessible(Control owner, UiaAccessibleObjectBase parent)
            : base(owner, parent)
        {
        }

        public override object GetPattern(int patternId)
        {
            if (patternId == (int)UIA_PatternIds.UIA_ItemContainerPatternId)
            {
                return this;
            }

            return base.GetPattern(patternId);
        }

        /// <summary>
        /// Searches this accessible's own Children through the shared static helper.
        /// </summary>
        public IRawElementProviderSimple FindItemByProperty(IRawElementProviderSimple pStartAfter, int propertyId, object Value)
        {
            return SFindItemByProperty(this, pStartAfter, propertyId, Value);
        }

        /// <summary>
        /// First child of container after pStartAfter whose property equals value, any child for propertyId 0
        /// </summary>
        public static IRawElementProviderSimple SFindItemByProperty(UiaAccessibleObjectBase container, IRawElementProviderSimple pStartAfter, int propertyId, object value)
        {
            // A null pStartAfter, or one that is not among the children, gives IndexOf -1, so the
            // search starts at index 0.
            var children = container.Children;
            // For children named "A", "B", "A" with pStartAfter the first "A" (index 0), the loop
            // starts at 1 and returns the child at index 2; calling again with that child returns
            // null.
            for (var index = children.IndexOf(pStartAfter as UiaAccessibleObjectBase) + 1; index < children.Count; index++)
            {
                // object.Equals copes with null on either side and compares boxed values by value,
                // so a boxed 3 matches a boxed 3.
                if (propertyId == 0 || Equals(children[index].GetPropertyValue(propertyId), value))
                {
                    return children[index];
                }
            }

            return null;
        }
    }
}

namespace Autodesk.AdUiaSupport.Uia
{
    public abstract class SelectionAccessible : UiaAccessibleObjectBase, ISelectionProvider
    {
        /// <summary>
        /// The selected items in the order they were selected; GetSelection hands out a copy, so
        /// callers cannot change it.
        /// </summary>
        private readonly List<SelectionItemAccessible> _selection = new List<SelectionItemAccessible>();

        protected SelectionAccessible(Control owner, UiaAccessibleObjectBase parent)
            : base(owner, parent)
        {
        }

        public bool CanMutipleSelection { get; set; }

        /// <summary>
        /// Exposed as 1 or 0 because the interface carries this flag as an int.
        /// </summary>
        public int CanSelectMultiple => CanMutipleSelection ? 1 : 0;

        public int IsSelectionRequired => 0;

        public override object GetPattern(int patternId)
        {
            if (patternId == (int)UIA_PatternIds.UIA_SelectionPatternId)
            {
                return this;
            }

            return base.GetPattern(patternId);
        }

        public IRawElementProviderSimple[] GetSelection()
        {
            return _selection.ToArray();
        }

        protected abstract void OnUiaSelectedItemChangeEvent(object sender, EventArgs e);

        /// <summary>
        /// Subclasses call this when an item becomes selected; only additions are recorded here.
        /// </summary>
        protected void OnSelectionChanged(SelectionItemAccessible item)
        {
            // In single selection, the list [a] becomes [b] when b is selected; with
            // CanMutipleSelection it becomes [a, b].
            if (!CanMutipleSelection)
            {
                _selection.Clear();
            }

            // Keeps each item in the list once, even when it is selected again.
            if (!_selection.Contains(item))
            {
                _selection.Add(item);
            }
        }
    }

    public abstract class SelectionItemAccessible : UiaAccessibleObjectBase, ISelectionItemProvider
    {
        protected SelectionItemAccessible(Control owner, UiaAccessibleObjectBase parent)
            : base(owner, parent)
        {
        }

        /// <summary>
        /// When Parent is not a SelectionAccessible, the null-conditional gives null, which is not
        /// true, so the item reports 0.
        /// </summary>
        public int IsSelected => (Parent as SelectionAccessible)?.GetSelection().Contains(this) == true ? 1 : 0;

        public IRawElementProviderSimple SelectionContainer => Parent;

        public override object GetPattern(int patternId)
        {
            if (patternId == (int)UIA_PatternIds.UIA_SelectionItemPatternId)
            {
                return this;
            }

            return base.GetPattern(patternId);
        }

        public abstract void Select();

        public void AddToSelection()
        {
            // Adding to the selection is treated the same as selecting the item.
            Select();
        }

        public void RemoveFromSelection()
        {
        }
    }

    public abstract class ButtonAccessible : UiaAccessibleObjectBase, IInvokeProvider
    {
        protected ButtonAccessible(Control owner, UiaAccessibleObjectBase parent)
            : base(owner, parent)
        {
        }

        public override object GetPattern(int patternId)
        {
            if (patternId == (int)UIA_PatternIds.UIA_InvokePatternId)
            {
                return this;
            }

            return base.GetPattern(patternId);
        }

        /// <summary>
        /// Subclasses supply the action, for example clicking the item that the accessible stands
        /// for.
        /// </summary>
        public abstract void Invoke();
    }
}
