using System;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;
using System.Windows.Forms;
using System.Drawing;
using Infragistics.Win.UltraWinDataSource;
using Infragistics.Shared;


namespace UFIDA.U8.Workflow.Admin.UI
{
    /// <summary>
    /// Grid whose header for the column named by SelectAllColumnName gets a checkbox that sets that
    /// column in every editable row.
    /// </summary>
    public class ExtendedUltraGrid : UltraGrid
    {
        public ExtendedUltraGrid()
        {
            // The filter must be attached at construction so header checkboxes exist from the
            // first paint.
            CreationFilter = new CheckableHeaderCreationFilter(this);
        }

        private string columnName;
        public string SelectAllColumnName
        {
            get { return columnName; }
            set { columnName = value; }
        }

        /// <summary>
        /// True as soon as any top-level row is a group-by row; with no rows it is false.
        /// </summary>
        internal bool IsGroupMode
        {
            get
            {
                foreach (UltraGridRow row in this.Rows)
                {
                    if (row.IsGroupByRow)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Header checkbox state kept on the grid for ungrouped mode, because header elements are
        /// rebuilt and would lose their own state.
        /// </summary>
        private CheckState checkState = CheckState.Unchecked;
        internal CheckState CheckState
        {
            get { return checkState; }
            set { checkState = value; }
        }
    }

    /// <summary>
    /// Adds the select-all checkbox to the header of the chosen column and restores its state each
    /// time the header elements are rebuilt.
    /// </summary>
    public class CheckableHeaderCreationFilter : Infragistics.Win.IUIElementCreationFilter
    {
        private ExtendedUltraGrid _control;
        public ExtendedUltraGrid Control
        {
            get { return _control; }
            private set { _control = value; }
        }

        public CheckableHeaderCreationFilter(ExtendedUltraGrid control)
        {
            if (control == null)
            {
                // The filter reads SelectAllColumnName and the stored check state from this grid,
                // so it cannot work without one.
                throw new ArgumentNullException("control");
            }
            Control = control;
        }

        public void AfterCreateChildElements(Infragistics.Win.UIElement parent)
        {
            HeaderUIElement headerElement = parent as HeaderUIElement;
            if (headerElement == null)
            {
                return;
            }

            //check if this is the column that we're going to make checkable
            if (headerElement.Header.Column.DataType != typeof(bool) ||
                 headerElement.Header.Column.Key != Control.SelectAllColumnName)
            {
                return;
            }

            //check if the header element has a CheckBoxUIElement descendant yet
            CheckBoxUIElement buttonElement = parent.GetDescendant(typeof(CheckBoxUIElement)) as CheckBoxUIElement;

            // An existing checkbox is reused so its state carries over a rebuild instead of
            // starting unchecked.
            if (buttonElement == null)
            {
                //doesn't exist, so create it
                buttonElement = new ExtendedCheckBoxUIElement(parent);
            }

            //add the button as a child of the header element
            parent.ChildElements.Add(buttonElement);

            //position the button to the center of the available space (header element height / 2 + button height / 2)
            //account for indent
            buttonElement.Rect = new Rectangle(parent.Rect.X + (parent.Rect.Width - buttonElement.CheckSize.Width) / 2 + 8,
                parent.Rect.Y + (parent.Rect.Height - buttonElement.CheckSize.Height) / 2,
                buttonElement.CheckSize.Width, buttonElement.CheckSize.Height);

            // A row context exists only for headers shown inside a group; grid-level headers get
            // no row and keep the checkbox's current state.
            UltraGridRow row = headerElement.GetContext(typeof(UltraGridRow)) as UltraGridRow;

            //set the initial checkstate of the buttonelement
            if (row != null)
            {
                // In grouped mode the state is remembered in the group-by row's Tag, one per
                // group.
                UltraGridGroupByRow groupByRow = row.ParentRow as UltraGridGroupByRow;
                if (groupByRow != null && groupByRow.Tag != null)
                {
                    buttonElement.CheckState = (CheckState)groupByRow.Tag;
                }
                // In ungrouped mode the grid-wide state wins over any group Tag.
                if (!Control.IsGroupMode)
                {
                    buttonElement.CheckState = Control.CheckState;
                }
            }
        }
        public bool BeforeCreateChildElements(Infragistics.Win.UIElement parent)
        {
            return false;
        }
    }

    /// <summary>
    /// Header checkbox that sets the check state of the whole column
    /// </summary>
    public class ExtendedCheckBoxUIElement : CheckBoxUIElement
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">parent element</param>
        public ExtendedCheckBoxUIElement(UIElement parent) : base(parent)
        {
            //turn the threestate off
            ThreeState = false;
        }

        /// <summary>
        /// Override to set the checkstate of the buttons in the entire column based on group header
        /// checkbox
        /// </summary>
        public override CheckState CheckState
        {
            get { return base.CheckState; }
            set
            {
                // The old state is read before assigning so the change handler fires only on a
                // real change.
                CheckState beforeCheckState = this.CheckState;
                bool newState = value == CheckState.Checked;
                // The static flag is shared by every header checkbox in the process, so one
                // checkbox's toggle affects whether another's assignment is applied.
                if (ExtendedCheckBoxUIElement._bchecked != newState)
                {
                    ExtendedCheckBoxUIElement._bchecked = newState;
                    base.CheckState = value;
                    if (beforeCheckState != value)
                    {
                        OnCheckStateChange();
                    }
                }
            }
        }
        public static bool _bchecked = false;
        protected override void OnCheckStateChange()
        {
            // Call the base method to get standard processing.
            base.OnCheckStateChange();

            //THIS IS BLIND CASTING, and could cause errors
            ExtendedUltraGrid grid = Control as ExtendedUltraGrid;
            // Finds the header hosting this checkbox to learn which group, if any, it belongs to.
            HeaderUIElement headerElement = GetAncestor(typeof(HeaderUIElement)) as HeaderUIElement;
            UltraGridRow row = headerElement.GetContext(typeof(UltraGridRow)) as UltraGridRow;

            // Without a row context nothing is updated.
            if (row == null) return;
            UltraGridGroupByRow groupByRow = row.ParentRow as UltraGridGroupByRow;

            if (groupByRow != null)
            {
                // Stores the state on the group row so the filter can restore it when the header
                // is recreated.
                groupByRow.Tag = this.CheckState;
                SetAllGridRowSelected(groupByRow.Rows, this.CheckState);
            }
            else
            {
                // With no enclosing group the whole grid's top-level rows are set.
                SetAllGridRowSelected((Control as UltraGrid).Rows, this.CheckState);
            }

            // Only ungrouped grids keep the state on the grid itself; grouped state lives in the
            // group Tags.
            if (!grid.IsGroupMode)
            {
                grid.CheckState = this.CheckState;
            }
        }

        /// <summary>
        /// Sets all grid rows state
        /// </summary>
        /// <param name="rows">grid rows</param>
        /// <param name="state">checkedstate</param>
        private void SetAllGridRowSelected(RowsCollection rows, CheckState state)
        {
            foreach (UltraGridRow row in rows)
            {
                // Nested group-by rows get the state in their Tag and are walked recursively, so
                // every data row beneath them is reached.
                if (row.IsGroupByRow)
                {
                    row.Tag = this.CheckState;
                    SetAllGridRowSelected(((UltraGridGroupByRow)row).Rows, state);
                    continue;
                }

                string name = (Control as ExtendedUltraGrid).SelectAllColumnName;

                //if the row or cell is not editable, skip it
                if (row.Activation == Activation.NoEdit)
                {
                    continue;
                }

                //check if the column "name" exist in the row
                //the column could be hidden, etc.
                if (row.Band.Columns.Exists(name) == false)
                {
                    continue;
                }

                //don't do row.Cells.Exists(name) since that will only return visible columns
                if (row.Band.Columns[name].CellActivation == Activation.NoEdit)
                {
                    continue;
                }

                if (row.Cells == null)
                {
                    continue;
                }

                // Assigns the CheckState enum value to a bool column cell.
                row.Cells[name].Value = state;
                // Commits each row at once so the bound data reflects the change row by row.
                row.Update();
            }
        }

   }
}
