// Stand-in for the Infragistics WinForms controls (Infragistics.Win part): appearance, the
// three-state boolean and the UI element tree (elements with a rectangle, a parent, children and
// a context object) that the grid builds over its plain WinForms rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win
{
    public enum DefaultableBoolean
    {
        Default,
        True,
        False
    }

    /// <summary>Colours applied to a control or part of it.</summary>
    public class Appearance
    {
        public Color BackColor { get; set; } = Color.Empty;
    }

    /// <summary>Lets a caller change the child elements an element creates.</summary>
    public interface IUIElementCreationFilter
    {
        void AfterCreateChildElements(UIElement parent);
        bool BeforeCreateChildElements(UIElement parent);
    }

    public class UIElementsCollection : IEnumerable<UIElement>
    {
        private readonly UIElement owner;
        private readonly List<UIElement> items = new List<UIElement>();

        internal UIElementsCollection(UIElement owner) { this.owner = owner; }

        public int Count { get { return items.Count; } }

        public UIElement this[int index] { get { return items[index]; } }

        /// <summary>Adds the element as the owner's child; an element already there is kept once.</summary>
        public void Add(UIElement element)
        {
            if (element == null || items.Contains(element)) return;
            if (element.Parent != null && element.Parent != owner) element.Parent.ChildElements.Remove(element);
            element.Parent = owner;
            items.Add(element);
        }

        internal void Remove(UIElement element)
        {
            if (items.Remove(element) && element.Parent == owner) element.Parent = null;
        }

        internal void Clear()
        {
            foreach (UIElement e in items) if (e.Parent == owner) e.Parent = null;
            items.Clear();
        }

        public IEnumerator<UIElement> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    /// <summary>
    /// One visible part of a control: its rectangle in the control's client coordinates, its
    /// parent and children, and the object it shows (its context).
    /// </summary>
    public abstract class UIElement
    {
        private UIElementsCollection children;

        protected UIElement(UIElement parent)
        {
            if (parent != null) Parent = parent;
        }

        public UIElement Parent { get; internal set; }

        public Rectangle Rect { get; set; }

        public UIElementsCollection ChildElements
        {
            get { return children ?? (children = new UIElementsCollection(this)); }
        }

        /// <summary>The control the element tree belongs to.</summary>
        public virtual Control Control
        {
            get { return Parent != null ? Parent.Control : null; }
        }

        /// <summary>The object this element shows (a row, a cell, a column...).</summary>
        public virtual object GetContext() { return null; }

        /// <summary>The first context of the given type on this element or its ancestors.</summary>
        public object GetContext(Type type)
        {
            for (UIElement e = this; e != null; e = e.Parent)
            {
                object c = e.GetContextOfType(type);
                if (c != null) return c;
            }
            return null;
        }

        /// <summary>Context objects of this element alone; an element may carry more than one.</summary>
        internal virtual object GetContextOfType(Type type)
        {
            object c = GetContext();
            return c != null && type.IsInstanceOfType(c) ? c : null;
        }

        public UIElement GetAncestor(Type type)
        {
            for (UIElement e = Parent; e != null; e = e.Parent)
                if (type.IsInstanceOfType(e)) return e;
            return null;
        }

        public UIElement GetDescendant(Type type)
        {
            foreach (UIElement c in ChildElements)
            {
                if (type.IsInstanceOfType(c)) return c;
                UIElement d = c.GetDescendant(type);
                if (d != null) return d;
            }
            return null;
        }

        /// <summary>The deepest element under the point (control client coordinates), or null.</summary>
        public UIElement ElementFromPoint(Point point)
        {
            if (!Rect.Contains(point)) return null;
            for (int i = ChildElements.Count - 1; i >= 0; i--)
            {
                UIElement hit = ChildElements[i].ElementFromPoint(point);
                if (hit != null) return hit;
            }
            return this;
        }

        /// <summary>The element whose edge at the point can be dragged to resize, or null.</summary>
        public UIElement AdjustableElementFromPoint(Point point)
        {
            UIElement root = this;
            while (root.Parent != null) root = root.Parent;
            for (UIElement e = root.ElementFromPoint(point); e != null; e = e.Parent)
                if (e.IsAdjustableAt(point)) return e;
            return null;
        }

        internal virtual bool IsAdjustableAt(Point point) { return false; }

        /// <summary>Marks the children for rebuilding and repaints.</summary>
        public virtual void DirtyChildElements()
        {
            if (Control != null) Control.Invalidate();
        }

        /// <summary>Draws what plain WinForms does not draw for this element.</summary>
        internal virtual void Draw(Graphics g)
        {
            foreach (UIElement c in ChildElements) c.Draw(g);
        }

        /// <summary>Handles a click; true when the element used it.</summary>
        internal virtual bool OnMouseClick(Point point) { return false; }
    }

    /// <summary>A check box drawn inside another element.</summary>
    public class CheckBoxUIElement : UIElement
    {
        private CheckState checkState = CheckState.Unchecked;

        public CheckBoxUIElement(UIElement parent) : base(parent)
        {
        }

        public virtual CheckState CheckState
        {
            get { return checkState; }
            set
            {
                if (checkState == value) return;
                checkState = value;
                if (Control != null) Control.Invalidate(Rect);
            }
        }

        public bool ThreeState { get; set; }

        public Size CheckSize { get { return new Size(13, 13); } }

        /// <summary>Called by a subclass when its state has changed.</summary>
        protected virtual void OnCheckStateChange()
        {
        }

        internal override void Draw(Graphics g)
        {
            ButtonState s = CheckState == CheckState.Checked ? ButtonState.Checked : ButtonState.Normal;
            if (CheckState == CheckState.Indeterminate) s = ButtonState.Checked | ButtonState.Inactive;
            ControlPaint.DrawCheckBox(g, Rect, s | ButtonState.Flat);
        }

        /// <summary>A click moves to the next state: unchecked, checked, then indeterminate when three-state.</summary>
        internal override bool OnMouseClick(Point point)
        {
            CheckState next = CheckState == CheckState.Unchecked ? CheckState.Checked
                : (CheckState == CheckState.Checked && ThreeState ? CheckState.Indeterminate : CheckState.Unchecked);
            CheckState = next;
            if (Control != null) Control.Invalidate();
            return true;
        }
    }
}
