// Stand-in for the Infragistics WinForms controls (UltraWinTabControl part): a tab control that
// draws its tab strip and shows the selected tab's page (a plain Panel).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinTabControl
{
    public delegate void SelectedTabChangedEventHandler(object sender, SelectedTabChangedEventArgs e);

    public class SelectedTabChangedEventArgs : EventArgs
    {
        public SelectedTabChangedEventArgs(UltraTab previousSelectedTab, UltraTab tab)
        {
            PreviousSelectedTab = previousSelectedTab;
            Tab = tab;
        }

        public UltraTab PreviousSelectedTab { get; private set; }
        public UltraTab Tab { get; private set; }
    }

    /// <summary>The page shown under a tab.</summary>
    public class UltraTabPageControl : Panel
    {
        public UltraTab Tab { get; internal set; }
    }

    /// <summary>The page whose controls every tab shares; it is kept out of sight.</summary>
    public class UltraTabSharedControlsPage : UltraTabPageControl
    {
    }

    public class UltraTab : KeyedSubObjectBase
    {
        private string text;
        private UltraTabPageControl tabPage;

        public UltraTab() : base(null) { }

        public string Text
        {
            get { return text; }
            set { text = value; if (TabControl != null) TabControl.Invalidate(); }
        }

        public UltraTabPageControl TabPage
        {
            get { return tabPage; }
            set
            {
                tabPage = value;
                if (value != null) value.Tab = this;
                if (TabControl != null) TabControl.PerformLayout();
            }
        }

        public bool Selected
        {
            get { return TabControl != null && TabControl.SelectedTab == this; }
            set { if (value && TabControl != null) TabControl.SelectedTab = this; }
        }

        internal UltraTabControl TabControl { get; set; }
    }

    public class UltraTabsCollection : IEnumerable<UltraTab>
    {
        private readonly UltraTabControl owner;
        private readonly List<UltraTab> items = new List<UltraTab>();

        internal UltraTabsCollection(UltraTabControl owner) { this.owner = owner; }

        public int Count { get { return items.Count; } }

        public UltraTab this[int index] { get { return items[index]; } }

        public void AddRange(UltraTab[] tabs)
        {
            foreach (UltraTab t in tabs)
            {
                t.TabControl = owner;
                items.Add(t);
            }
            owner.OnTabsChanged();
        }

        public IEnumerator<UltraTab> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class UltraTabControl : Control, ISupportInitialize
    {
        private const int StripHeight = 22;
        private readonly UltraTabsCollection tabs;
        private UltraTab selectedTab;
        private bool initializing;

        public UltraTabControl()
        {
            tabs = new UltraTabsCollection(this);
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
        }

        public event SelectedTabChangedEventHandler SelectedTabChanged;

        public UltraTabsCollection Tabs { get { return tabs; } }

        public UltraTabSharedControlsPage SharedControlsPage { get; set; }

        /// <summary>The tab whose page is shown; changing it raises SelectedTabChanged.</summary>
        internal UltraTab SelectedTab
        {
            // SelectedTab is internal in this stub, so other code selects a tab through
            // UltraTab.Selected, unlike Infragistics, where SelectedTab is a public property that
            // callers can set.
            get { return selectedTab; }
            set
            {
                if (value == selectedTab || (value != null && value.TabControl != this)) return;
                UltraTab previous = selectedTab;
                selectedTab = value;
                PerformLayout();
                Invalidate();
                if (initializing) return;
                SelectedTabChangedEventHandler h = SelectedTabChanged;
                if (h != null) h(this, new SelectedTabChangedEventArgs(previous, value));
            }
        }

        public override Rectangle DisplayRectangle
        {
            get { return new Rectangle(1, StripHeight + 1, Math.Max(0, Width - 2), Math.Max(0, Height - StripHeight - 2)); }
        }

        void ISupportInitialize.BeginInit() { initializing = true; }

        void ISupportInitialize.EndInit()
        {
            initializing = false;
            PerformLayout();
        }

        /// <summary>The first tab added becomes the selected one, without an event.</summary>
        internal void OnTabsChanged()
        {
            if (selectedTab == null && tabs.Count > 0) selectedTab = tabs[0];
            PerformLayout();
            Invalidate();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            Rectangle r = DisplayRectangle;
            UltraTabPageControl current = selectedTab == null ? null : selectedTab.TabPage;
            foreach (Control c in Controls)
            {
                UltraTabPageControl page = c as UltraTabPageControl;
                if (page == null) continue;
                page.Bounds = r;
                page.Visible = page == current;
            }
        }

        private Rectangle TabRect(int index)
        {
            int x = 2;
            for (int i = 0; i < tabs.Count; i++)
            {
                int w = TextRenderer.MeasureText(tabs[i].Text ?? "", Font).Width + 16;
                if (i == index) return new Rectangle(x, 2, w, StripHeight - 2);
                x += w;
            }
            return Rectangle.Empty;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            using (Pen border = new Pen(SystemColors.ControlDark))
            {
                g.DrawRectangle(border, 0, StripHeight, Width - 1, Height - StripHeight - 1);
                for (int i = 0; i < tabs.Count; i++)
                {
                    Rectangle r = TabRect(i);
                    bool sel = tabs[i] == selectedTab;
                    if (!sel) r.Inflate(0, -1);
                    using (Brush b = new SolidBrush(sel ? SystemColors.Window : SystemColors.Control)) g.FillRectangle(b, r.X, r.Y, r.Width, r.Height + (sel ? 1 : 0));
                    g.DrawLine(border, r.Left, r.Bottom, r.Left, r.Top);
                    g.DrawLine(border, r.Left, r.Top, r.Right, r.Top);
                    g.DrawLine(border, r.Right, r.Top, r.Right, r.Bottom);
                    TextRenderer.DrawText(g, tabs[i].Text ?? "", Font, r, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            for (int i = 0; i < tabs.Count; i++)
            {
                if (!TabRect(i).Contains(e.Location)) continue;
                Focus();
                SelectedTab = tabs[i];
                return;
            }
        }
    }
}
