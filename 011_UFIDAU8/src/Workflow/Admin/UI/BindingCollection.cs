/*
 * Wraps items in a BindingList that refuses AddNew and supports sorting: ApplySortCore reorders
 * the backing list in place with a WFInstanceCompare<T> built from the chosen property and
 * direction, stores the state the Core properties report, and raises a Reset.
 */
namespace UFIDA.U8.Workflow.Admin.UI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    public class BindingCollection<T> : BindingList<T>
    {
        public BindingCollection()
        {
            // With AllowNew false, a bound grid shows no new-item row.
            this.AllowNew = false;
        }

        public BindingCollection(IList<T> list) : base(list)
        {
            this.AllowNew = false;
        }

        private bool isSorted;
        private PropertyDescriptor sortProperty;
        private ListSortDirection sortDirection;

        protected override void ApplySortCore(PropertyDescriptor property, ListSortDirection direction)
        {
            // Items is the wrapped list, and only a List<T> is sorted. A list passed in as an
            // array leaves isSorted false, though the property and direction are still stored.
            // With the IList constructor, the caller's own list is reordered.
            List<T> list = this.Items as List<T>;
            if (list != null)
            {
                list.Sort(new WFInstanceCompare<T>(property, direction));
                this.isSorted = true;
            }
            else
            {
                this.isSorted = false;
            }
            this.sortProperty = property;
            this.sortDirection = direction;

            // Reset with index -1 makes bound controls reread every row, since the sort moved them
            // all.
            this.OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        protected override bool IsSortedCore
        {
            get
            {
                return this.isSorted;
            }
        }

        protected override bool SupportsSortingCore
        {
            get
            {
                return true;
            }
        }

        protected override ListSortDirection SortDirectionCore
        {
            get
            {
                return this.sortDirection;
            }
        }

        protected override PropertyDescriptor SortPropertyCore
        {
            get
            {
                return this.sortProperty;
            }
        }

        protected override void RemoveSortCore()
        {
            // Only the flag is cleared, and the items keep their sorted order.
            this.isSorted = false;
            this.OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }
    }
}
