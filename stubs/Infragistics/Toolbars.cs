// Stand-in for the Infragistics WinForms controls (UltraWinToolbars part): a toolbars manager that
// shows its tools on a plain ToolStrip and raises ToolClick with the clicked tool.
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

    public abstract class ToolBase : KeyedSubObjectBase
    {
        protected ToolBase(string key) : base(key) { }

        internal UltraToolbarsManager Manager { get; set; }

        internal ToolStripButton Item { get; set; }

        /// <summary>The tool's button; a click raises the manager's ToolClick.</summary>
        internal virtual ToolStripButton CreateItem()
        {
            Item = new ToolStripButton(Key);
            Item.Click += (s, e) => OnClick();
            return Item;
        }

        internal virtual void OnClick()
        {
            if (Manager != null) Manager.OnToolClick(this);
        }
    }

    public class ButtonTool : ToolBase
    {
        public ButtonTool(string key) : base(key) { }
    }

    /// <summary>A tool that stays pressed (checked) until clicked again.</summary>
    public class StateButtonTool : ToolBase
    {
        private bool isChecked;

        public StateButtonTool(string key) : base(key) { }

        public bool Checked
        {
            get { return isChecked; }
            set { isChecked = value; if (Item != null) Item.Checked = value; }
        }

        internal override ToolStripButton CreateItem()
        {
            ToolStripButton item = base.CreateItem();
            item.Checked = isChecked;
            return item;
        }

        internal override void OnClick()
        {
            Checked = !Checked;
            base.OnClick();
        }
    }

    public class ToolsCollection : IEnumerable<ToolBase>
    {
        private readonly UltraToolbarsManager manager;
        private readonly List<ToolBase> items = new List<ToolBase>();

        internal ToolsCollection(UltraToolbarsManager manager) { this.manager = manager; }

        public void AddRange(ToolBase[] tools)
        {
            foreach (ToolBase t in tools)
            {
                t.Manager = manager;
                items.Add(t);
            }
            manager.Build();
        }

        public IEnumerator<ToolBase> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class UltraToolbarsManager : Component, ISupportInitialize
    {
        private Control container;
        private ToolStrip strip;
        private bool initializing;

        public UltraToolbarsManager()
        {
            Tools = new ToolsCollection(this);
        }

        public UltraToolbarsManager(IContainer container) : this()
        {
            if (container != null) container.Add(this);
        }

        public event ToolClickEventHandler ToolClick;

        public ToolsCollection Tools { get; private set; }

        /// <summary>The form or control whose top edge holds the toolbar.</summary>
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

        /// <summary>Shows the tools on a strip docked to the container's top.</summary>
        internal void Build()
        {
            if (initializing || container == null) return;
            if (strip != null) { container.Controls.Remove(strip); strip.Dispose(); }
            strip = new ToolStrip { Dock = DockStyle.Top };
            // This stub puts every tool in the manager's Tools collection on one strip, unlike
            // Infragistics, where a tool shows only after it is also added to a toolbar's own
            // Tools.
            foreach (ToolBase t in Tools) strip.Items.Add(t.CreateItem());
            container.Controls.Add(strip);
        }
    }
}
