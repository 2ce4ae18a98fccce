// Stand-in for the Infragistics WinForms controls (UltraWinDock part): a dock manager that puts
// each docked pane's control in a captioned window inside a docking area along the host's edge,
// and opens and closes the panes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinDock
{
    public enum DockedLocation { Floating, DockedLeft, DockedRight, DockedTop, DockedBottom }

    /// <summary>How an area's panes share it: split by a horizontal bar (one above the other) or a vertical one (side by side).</summary>
    public enum ChildPaneStyle { Default, HorizontalSplit, VerticalSplit }

    public class PaneSettings
    {
        private DefaultableBoolean allowClose;
        internal DockablePaneBase Pane { get; set; }

        /// <summary>False hides the pane's close box.</summary>
        public DefaultableBoolean AllowClose
        {
            get { return allowClose; }
            set { allowClose = value; if (Pane != null) Pane.Repaint(); }
        }
    }

    public abstract class DockablePaneBase
    {
        private string text;

        protected DockablePaneBase(Guid id)
        {
            Id = id;
            Settings = new PaneSettings { Pane = this };
        }

        public Guid Id { get; private set; }

        public string Text
        {
            get { return text; }
            set { text = value; Repaint(); }
        }

        public Size Size { get; set; }

        public PaneSettings Settings { get; private set; }

        public virtual bool Closed { get; set; }

        /// <summary>The docked area that holds the pane.</summary>
        public DockAreaPane DockAreaPane { get; internal set; }

        internal virtual void Repaint() { }
    }

    public class DockableControlPane : DockablePaneBase
    {
        private bool closed;

        /// <summary>A pane with its identity and its place when floating and when docked.</summary>
        public DockableControlPane(Guid id, Guid floatingParentId, int floatingIndex, Guid dockedParentId, int dockedIndex) : base(id)
        {
        }

        public Control Control { get; set; }

        public Rectangle OriginalControlBounds { get; set; }

        /// <summary>Closing hides the pane's window (and its area when no pane there is open).</summary>
        public override bool Closed
        {
            get { return closed; }
            set
            {
                closed = value;
                if (DockAreaPane != null && DockAreaPane.Manager != null) DockAreaPane.Manager.Arrange();
            }
        }

        internal DockableWindow Window { get; set; }

        internal override void Repaint()
        {
            if (Window != null) Window.Invalidate();
        }
    }

    public class DockAreaPane : DockablePaneBase
    {
        public DockAreaPane(DockedLocation dockedLocation, Guid id) : base(id)
        {
            DockedLocation = dockedLocation;
            Panes = new DockablePanesCollection(this);
        }

        public DockedLocation DockedLocation { get; set; }

        public ChildPaneStyle ChildPaneStyle { get; set; }

        public DockablePanesCollection Panes { get; private set; }

        internal UltraDockManager Manager { get; set; }
        internal WindowDockingArea Area { get; set; }
    }

    public class DockablePanesCollection : IEnumerable<DockablePaneBase>
    {
        private readonly DockAreaPane owner;
        private readonly List<DockablePaneBase> items = new List<DockablePaneBase>();

        internal DockablePanesCollection(DockAreaPane owner) { this.owner = owner; }

        public int Count { get { return items.Count; } }

        public DockablePaneBase this[int index] { get { return items[index]; } }

        public void AddRange(DockablePaneBase[] panes)
        {
            foreach (DockablePaneBase p in panes)
            {
                p.DockAreaPane = owner;
                items.Add(p);
            }
            if (owner.Manager != null) owner.Manager.Arrange();
        }

        public IEnumerator<DockablePaneBase> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class DockAreasCollection : IEnumerable<DockAreaPane>
    {
        private readonly UltraDockManager owner;
        private readonly List<DockAreaPane> items = new List<DockAreaPane>();

        internal DockAreasCollection(UltraDockManager owner) { this.owner = owner; }

        public int Count { get { return items.Count; } }

        public DockAreaPane this[int index] { get { return items[index]; } }

        public void AddRange(DockAreaPane[] areas)
        {
            foreach (DockAreaPane a in areas)
            {
                a.Manager = owner;
                items.Add(a);
            }
            owner.Arrange();
        }

        public IEnumerator<DockAreaPane> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class UltraDockManager : Component, ISupportInitialize
    {
        private Control hostControl;
        private bool initializing;

        public UltraDockManager()
        {
            DockAreas = new DockAreasCollection(this);
        }

        public UltraDockManager(IContainer container) : this()
        {
            if (container != null) container.Add(this);
        }

        public DockAreasCollection DockAreas { get; private set; }

        /// <summary>The form or control whose edges the panes dock to.</summary>
        public Control HostControl
        {
            get { return hostControl; }
            set
            {
                if (hostControl != null) hostControl.HandleCreated -= OnHostHandleCreated;
                hostControl = value;
                if (hostControl != null) hostControl.HandleCreated += OnHostHandleCreated;
                Arrange();
            }
        }

        /// <summary>Docks the controls, one pane each, in a new area along the host's edge.</summary>
        public DockAreaPane DockControls(Control[] controls, DockedLocation location, ChildPaneStyle style)
        {
            DockAreaPane area = new DockAreaPane(location, Guid.NewGuid()) { ChildPaneStyle = style };
            List<DockablePaneBase> panes = new List<DockablePaneBase>();
            Size size = Size.Empty;
            foreach (Control c in controls)
            {
                panes.Add(new DockableControlPane(Guid.NewGuid(), Guid.Empty, -1, area.Id, -1) { Control = c, Text = c.Text, Size = c.Size });
                size = new Size(Math.Max(size.Width, c.Width), Math.Max(size.Height, c.Height));
            }
            area.Size = size;
            area.Panes.AddRange(panes.ToArray());
            DockAreas.AddRange(new DockAreaPane[] { area });
            return area;
        }

        /// <summary>The docked pane that holds the control, or null.</summary>
        public DockableControlPane PaneFromControl(Control control)
        {
            foreach (DockAreaPane a in DockAreas)
                foreach (DockablePaneBase p in a.Panes)
                {
                    DockableControlPane cp = p as DockableControlPane;
                    if (cp != null && cp.Control == control) return cp;
                }
            return null;
        }

        void ISupportInitialize.BeginInit() { initializing = true; }

        void ISupportInitialize.EndInit()
        {
            initializing = false;
            Arrange();
        }

        private void OnHostHandleCreated(object sender, EventArgs e) { Arrange(); }

        /// <summary>
        /// Puts every pane's control in a window within its area's docking area (reusing the
        /// windows and areas already set up for it), and shows the open panes only.
        /// </summary>
        internal void Arrange()
        {
            if (initializing || hostControl == null) return;
            foreach (DockAreaPane a in DockAreas)
            {
                if (a.Area == null) a.Area = FindArea(a) ?? NewArea(a);
                bool anyOpen = false;
                foreach (DockablePaneBase p in a.Panes)
                {
                    DockableControlPane cp = p as DockableControlPane;
                    if (cp == null || cp.Control == null) continue;
                    if (cp.Window == null)
                    {
                        cp.Window = cp.Control.Parent as DockableWindow ?? new DockableWindow { Owner = this };
                        if (cp.Control.Parent != cp.Window) cp.Window.Controls.Add(cp.Control);
                        cp.Window.Pane = cp;
                    }
                    if (cp.Window.Parent != a.Area) a.Area.Controls.Add(cp.Window);
                    cp.Window.Visible = !cp.Closed;
                    anyOpen |= !cp.Closed;
                }
                a.Area.Visible = anyOpen;
                a.Area.PerformLayout();
            }
        }

        private WindowDockingArea FindArea(DockAreaPane a)
        {
            foreach (DockablePaneBase p in a.Panes)
            {
                DockableControlPane cp = p as DockableControlPane;
                if (cp == null || cp.Control == null || !(cp.Control.Parent is DockableWindow)) continue;
                WindowDockingArea area = cp.Control.Parent.Parent as WindowDockingArea;
                if (area != null) { area.Pane = a; return area; }
            }
            return null;
        }

        private WindowDockingArea NewArea(DockAreaPane a)
        {
            WindowDockingArea area = new WindowDockingArea { Owner = this, Pane = a };
            switch (a.DockedLocation)
            {
                case DockedLocation.DockedLeft: area.Dock = DockStyle.Left; break;
                case DockedLocation.DockedTop: area.Dock = DockStyle.Top; break;
                case DockedLocation.DockedBottom: area.Dock = DockStyle.Bottom; break;
                // In this stub a Floating area is docked along the right edge, like DockedRight,
                // unlike Infragistics, which shows floating panes in a window of their own.
                default: area.Dock = DockStyle.Right; break;
            }
            Size s = a.Size.IsEmpty ? new Size(200, 200) : a.Size;
            bool side = area.Dock == DockStyle.Left || area.Dock == DockStyle.Right;
            area.Size = side ? new Size(s.Width + WindowDockingArea.Splitter, s.Height) : new Size(s.Width, s.Height + WindowDockingArea.Splitter);
            hostControl.Controls.Add(area);
            return area;
        }
    }

    /// <summary>The strip along an edge that holds the docked windows, stacked along it.</summary>
    public class WindowDockingArea : Control
    {
        /// <summary>
        /// In this stub the splitter is only a fixed 5-pixel gap that cannot be dragged, unlike
        /// Infragistics, where dragging the splitter resizes the docked area.
        /// </summary>
        internal const int Splitter = 5;

        public UltraDockManager Owner { get; set; }

        internal DockAreaPane Pane { get; set; }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            List<DockableWindow> open = new List<DockableWindow>();
            int total = 0;
            foreach (Control c in Controls)
            {
                DockableWindow w = c as DockableWindow;
                if (w == null || !w.Visible) continue;
                open.Add(w);
                total += Math.Max(1, Weight(w));
            }
            if (open.Count == 0) return;
            bool vertical = Pane != null && Pane.ChildPaneStyle != ChildPaneStyle.Default
                ? Pane.ChildPaneStyle == ChildPaneStyle.HorizontalSplit
                : Dock == DockStyle.Left || Dock == DockStyle.Right || Dock == DockStyle.None;
            Rectangle r = ClientRectangle;
            if (Dock == DockStyle.Right) { r.X += Splitter; r.Width -= Splitter; }
            else if (Dock == DockStyle.Left) r.Width -= Splitter;
            else if (Dock == DockStyle.Bottom) { r.Y += Splitter; r.Height -= Splitter; }
            else if (Dock == DockStyle.Top) r.Height -= Splitter;
            int length = (vertical ? r.Height : r.Width) - Splitter * (open.Count - 1);
            int pos = vertical ? r.Y : r.X, used = 0;
            for (int i = 0; i < open.Count; i++)
            {
                int size = i == open.Count - 1 ? length - used : length * Math.Max(1, Weight(open[i])) / total;
                open[i].Bounds = vertical ? new Rectangle(r.X, pos, r.Width, size) : new Rectangle(pos, r.Y, size, r.Height);
                pos += size + Splitter;
                used += size;
            }
        }

        private int Weight(DockableWindow w)
        {
            if (w.Pane == null) return 1;
            bool across = Pane != null && Pane.ChildPaneStyle != ChildPaneStyle.Default
                ? Pane.ChildPaneStyle == ChildPaneStyle.VerticalSplit
                : Dock == DockStyle.Top || Dock == DockStyle.Bottom;
            return across ? w.Pane.Size.Width : w.Pane.Size.Height;
        }
    }

    /// <summary>A docked pane's window: a caption with the pane's text and close box, then its control.</summary>
    public class DockableWindow : Control
    {
        internal const int CaptionHeight = 20;

        public DockableWindow()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public UltraDockManager Owner { get; set; }

        internal DockableControlPane Pane { get; set; }

        private bool CanClose { get { return Pane != null && Pane.Settings.AllowClose != DefaultableBoolean.False; } }

        private Rectangle CloseBox { get { return new Rectangle(Width - CaptionHeight + 3, 3, CaptionHeight - 6, CaptionHeight - 6); } }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (Pane != null && Pane.Control != null && Pane.Control.Parent == this)
                Pane.Control.Bounds = new Rectangle(0, CaptionHeight, Width, Math.Max(0, Height - CaptionHeight));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle cap = new Rectangle(0, 0, Width, CaptionHeight);
            e.Graphics.FillRectangle(SystemBrushes.ActiveCaption, cap);
            TextRenderer.DrawText(e.Graphics, Pane == null ? "" : Pane.Text ?? "", Font, new Rectangle(4, 0, Width - CaptionHeight - 4, CaptionHeight),
                SystemColors.ActiveCaptionText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            if (!CanClose) return;
            Rectangle x = CloseBox;
            using (Pen p = new Pen(SystemColors.ActiveCaptionText, 2))
            {
                e.Graphics.DrawLine(p, x.Left + 2, x.Top + 2, x.Right - 2, x.Bottom - 2);
                e.Graphics.DrawLine(p, x.Right - 2, x.Top + 2, x.Left + 2, x.Bottom - 2);
            }
        }

        /// <summary>
        /// In this stub only the close box reacts to the mouse, unlike Infragistics, where dragging
        /// a pane's caption moves the pane or floats it.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (CanClose && e.Button == MouseButtons.Left && CloseBox.Contains(e.Location)) Pane.Closed = true;
        }
    }

    /// <summary>The edge strip that holds tabs of unpinned (auto-hidden) panes; none are unpinned here.</summary>
    public class UnpinnedTabArea : Control
    {
        public UltraDockManager Owner { get; set; }
    }

    /// <summary>The flyout that shows an unpinned pane; none are unpinned here.</summary>
    public class AutoHideControl : Control
    {
        public UltraDockManager Owner { get; set; }
    }
}
