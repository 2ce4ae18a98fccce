// Stand-in for the Infragistics WinForms controls (UltraWinToolbars part): a toolbars manager that
// shows its toolbars as plain ToolStrips (a menu bar as a MenuStrip) and raises ToolClick with the
// clicked tool.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinToolbars
{
    public delegate void ToolClickEventHandler(object sender, ToolClickEventArgs e);

    public class ToolClickEventArgs : EventArgs
    {
        public ToolClickEventArgs(ToolBase tool) { Tool = tool; }
        public ToolBase Tool { get; private set; }
    }

    /// <summary>Caption, enabled and visible state shared by every place a tool is shown.</summary>
    public class SharedProps
    {
        private readonly ToolBase tool;
        private string caption;
        private bool enabled = true, visible = true;

        internal SharedProps(ToolBase tool) { this.tool = tool; }

        public string Caption { get { return caption; } set { caption = value; tool.SyncItems(); } }
        public bool Enabled { get { return enabled; } set { enabled = value; tool.SyncItems(); } }
        public bool Visible { get { return visible; } set { visible = value; tool.SyncItems(); } }
    }

    public abstract class ToolBase : KeyedSubObjectBase
    {
        internal readonly List<ToolStripItem> Items = new List<ToolStripItem>();

        protected ToolBase(string key) : base(key)
        {
            SharedProps = new SharedProps(this);
        }

        public SharedProps SharedProps { get; private set; }

        internal UltraToolbarsManager Manager { get; set; }

        internal abstract ToolStripItem CreateItem(bool inMenu);

        internal virtual void SyncItems()
        {
            foreach (ToolStripItem i in Items)
            {
                i.Text = SharedProps.Caption ?? Key;
                i.Enabled = SharedProps.Enabled;
                i.Visible = SharedProps.Visible;
            }
        }

        internal ToolStripItem Track(ToolStripItem item)
        {
            Items.Add(item);
            item.Text = SharedProps.Caption ?? Key;
            item.Enabled = SharedProps.Enabled;
            item.Visible = SharedProps.Visible;
            return item;
        }

        internal void Click()
        {
            if (Manager != null) Manager.OnToolClick(this);
        }
    }

    public class ButtonTool : ToolBase
    {
        public ButtonTool(string key) : base(key) { }

        internal override ToolStripItem CreateItem(bool inMenu)
        {
            ToolStripItem item = inMenu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
            item.Click += (s, e) => Click();
            return Track(item);
        }
    }

    /// <summary>A tool that stays pressed (checked) until clicked again.</summary>
    public class StateButtonTool : ToolBase
    {
        private bool isChecked;

        public StateButtonTool(string key) : base(key) { }

        public bool Checked
        {
            get { return isChecked; }
            set { isChecked = value; SyncItems(); }
        }

        internal override void SyncItems()
        {
            base.SyncItems();
            foreach (ToolStripItem i in Items)
            {
                if (i is ToolStripMenuItem) ((ToolStripMenuItem)i).Checked = isChecked;
                else if (i is ToolStripButton) ((ToolStripButton)i).Checked = isChecked;
            }
        }

        internal override ToolStripItem CreateItem(bool inMenu)
        {
            ToolStripItem item = inMenu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
            item.Click += (s, e) => { Checked = !Checked; Click(); };
            Track(item);
            SyncItems();
            return item;
        }
    }

    /// <summary>A tool that opens a menu of other tools.</summary>
    public class PopupMenuTool : ToolBase
    {
        public PopupMenuTool(string key) : base(key)
        {
            Tools = new ToolsCollection(null, this);
        }

        public ToolsCollection Tools { get; private set; }

        internal override ToolStripItem CreateItem(bool inMenu)
        {
            ToolStripDropDownItem item = inMenu ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
            foreach (ToolBase t in Tools) item.DropDownItems.Add(t.CreateItem(true));
            return Track(item);
        }
    }

    /// <summary>
    /// The manager's tools, or the tools placed on a toolbar or menu (the manager's tools of those
    /// keys).
    /// </summary>
    public class ToolsCollection : IEnumerable<ToolBase>
    {
        private readonly UltraToolbarsManager manager;
        private readonly ToolBase ownerTool;
        private readonly UltraToolbar ownerToolbar;
        private readonly List<ToolBase> items = new List<ToolBase>();

        internal ToolsCollection(UltraToolbarsManager manager, ToolBase ownerTool) { this.manager = manager; this.ownerTool = ownerTool; }
        internal ToolsCollection(UltraToolbar ownerToolbar) { this.ownerToolbar = ownerToolbar; }

        public int Count { get { return items.Count; } }

        public ToolBase this[int index] { get { return items[index]; } }

        public ToolBase this[string key]
        {
            get
            {
                ToolBase t = Find(key);
                if (t == null) throw new ArgumentException("No tool with key " + key);
                return t;
            }
        }

        public bool Exists(string key) { return Find(key) != null; }

        /// <summary>Adds tools to the manager.</summary>
        public void AddRange(ToolBase[] tools)
        {
            foreach (ToolBase t in tools)
            {
                t.Manager = manager;
                items.Add(t);
            }
            Changed();
        }

        /// <summary>Places the manager's tool of the key here.</summary>
        public ToolBase AddTool(string key)
        {
            UltraToolbarsManager m = Manager;
            ToolBase t = m == null ? null : m.Tools.Find(key);
            if (t == null) throw new ArgumentException("No tool with key " + key);
            items.Add(t);
            Changed();
            return t;
        }

        public void AddToolRange(string[] keys)
        {
            foreach (string k in keys) AddTool(k);
        }

        private UltraToolbarsManager Manager
        {
            get { return ownerToolbar != null ? ownerToolbar.Manager : ownerTool != null ? ownerTool.Manager : manager; }
        }

        private void Changed()
        {
            UltraToolbarsManager m = Manager;
            if (m != null) m.Build();
        }

        internal ToolBase Find(string key)
        {
            foreach (ToolBase t in items) if (string.Equals(t.Key, key, StringComparison.OrdinalIgnoreCase)) return t;
            return null;
        }

        public IEnumerator<ToolBase> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class UltraToolbar : KeyedSubObjectBase
    {
        private string text;
        private bool visible = true;

        public UltraToolbar(string key) : base(key)
        {
            Tools = new ToolsCollection(this);
        }

        public ToolsCollection Tools { get; private set; }

        public string Text { get { return text; } set { text = value; if (Strip != null) Strip.Text = value; } }

        public bool Visible { get { return visible; } set { visible = value; if (Strip != null) Strip.Visible = value; } }

        /// <summary>Shown as the window's menu bar.</summary>
        public bool IsMainMenuBar { get; set; }

        internal UltraToolbarsManager Manager { get; set; }
        internal ToolStrip Strip { get; set; }
    }

    public class ToolbarsCollection : IEnumerable<UltraToolbar>
    {
        private readonly UltraToolbarsManager manager;
        private readonly List<UltraToolbar> items = new List<UltraToolbar>();

        internal ToolbarsCollection(UltraToolbarsManager manager) { this.manager = manager; }

        public int Count { get { return items.Count; } }

        public UltraToolbar this[int index] { get { return items[index]; } }

        public UltraToolbar this[string key]
        {
            get
            {
                foreach (UltraToolbar t in items) if (string.Equals(t.Key, key, StringComparison.OrdinalIgnoreCase)) return t;
                throw new ArgumentException("No toolbar with key " + key);
            }
        }

        public void AddRange(UltraToolbar[] toolbars)
        {
            foreach (UltraToolbar t in toolbars)
            {
                t.Manager = manager;
                items.Add(t);
            }
            manager.Build();
        }

        public IEnumerator<UltraToolbar> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class UltraToolbarsManager : Component, ISupportInitialize
    {
        private Control container;
        private bool initializing;
        private readonly List<ToolStrip> strips = new List<ToolStrip>();

        public UltraToolbarsManager()
        {
            Tools = new ToolsCollection(this, null);
            Toolbars = new ToolbarsCollection(this);
        }

        public UltraToolbarsManager(IContainer container) : this()
        {
            if (container != null) container.Add(this);
        }

        public event ToolClickEventHandler ToolClick;

        /// <summary>Every tool the toolbars and menus may show.</summary>
        public ToolsCollection Tools { get; private set; }

        public ToolbarsCollection Toolbars { get; private set; }

        /// <summary>The form or control whose top edge holds the toolbars.</summary>
        public Control DockWithinContainer
        {
            get { return container; }
            set { container = value; Build(); }
        }

        void ISupportInitialize.BeginInit() { initializing = true; }

        void ISupportInitialize.EndInit()
        {
            initializing = false;
            Build();
        }

        internal void OnToolClick(ToolBase tool)
        {
            ToolClickEventHandler h = ToolClick;
            if (h != null) h(this, new ToolClickEventArgs(tool));
        }

        /// <summary>Shows each toolbar as a strip docked to the container's top, first toolbar on top.</summary>
        internal void Build()
        {
            if (initializing || container == null) return;
            foreach (ToolStrip s in strips) { container.Controls.Remove(s); s.Dispose(); }
            strips.Clear();
            foreach (ToolBase t in Tools) t.Items.Clear();
            foreach (UltraToolbar bar in Toolbars)
            {
                ToolStrip strip = bar.IsMainMenuBar ? new MenuStrip() : new ToolStrip();
                strip.Dock = DockStyle.Top;
                strip.Text = bar.Text;
                strip.Visible = bar.Visible;
                foreach (ToolBase t in bar.Tools) strip.Items.Add(t.CreateItem(bar.IsMainMenuBar));
                bar.Strip = strip;
                strips.Add(strip);
                container.Controls.Add(strip);
                if (bar.IsMainMenuBar && container is Form) ((Form)container).MainMenuStrip = (MenuStrip)strip;
            }
        }
    }
}
