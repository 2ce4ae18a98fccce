// Stand-in for ControlLib's tab control (ControlLib.Controls.TabControls), which is not available here: the members
// the data-source dialog uses, over the WinForms TabControl and TabPage.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ControlLib.Controls.TabControls
{
    public class TabControl : System.Windows.Forms.TabControl
    {
        public enum HideTabsModes { ShowAlways, HideAlways }

        /// <summary>Raised when another page is selected.</summary>
        public event EventHandler SelectionChanged;

        /// <summary>Kept as set; the WinForms tabs are always shown.</summary>
        public HideTabsModes HideTabsMode { get; set; }

        /// <summary>Tabs along the top (true) or the bottom.</summary>
        public bool PositionTop
        {
            get { return Alignment == TabAlignment.Top; }
            set { Alignment = value ? TabAlignment.Top : TabAlignment.Bottom; }
        }

        /// <summary>Kept as set; the WinForms pages always fill the control.</summary>
        public bool ShrinkPagesToFit { get; set; }

        /// <summary>Kept as set; WinForms draws the tab texts itself.</summary>
        public Color TextInactiveColor { get; set; }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (SelectionChanged != null) SelectionChanged(this, e);
        }
    }

    public class TabPage : System.Windows.Forms.TabPage
    {
        public enum Property { Text, Selected }

        public delegate void PropChangeHandler(TabPage page, Property prop, object oldValue);

        public event PropChangeHandler PropertyChanged;

        string oldText = "";

        /// <summary>Whether this page is the selected page of its tab control; setting it true selects it
        /// (a page is unselected by selecting another).</summary>
        public bool Selected
        {
            get { var tc = Parent as System.Windows.Forms.TabControl; return tc != null && tc.SelectedTab == this; }
            set
            {
                var tc = Parent as System.Windows.Forms.TabControl;
                if (tc == null || !value || Selected) return;
                tc.SelectedTab = this;
                if (PropertyChanged != null) PropertyChanged(this, Property.Selected, false);
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (PropertyChanged != null) PropertyChanged(this, Property.Text, oldText);
            oldText = Text;
        }
    }
}
