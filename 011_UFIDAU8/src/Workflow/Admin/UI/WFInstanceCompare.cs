/*
 * Compares two rows by reading one property through its PropertyDescriptor and comparing the
 * values with Comparer.Default, then flips the sign for descending order. A null row compares as a
 * null value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace UFIDA.U8.Workflow.Admin.UI
{
    /// <summary>
    /// Orders the rows of a BindingCollection by one property, in the grid's sort direction.
    /// </summary>
    public class WFInstanceCompare<T> : IComparer<T>
    {
        private PropertyDescriptor property;
        private ListSortDirection direction;

        public WFInstanceCompare(PropertyDescriptor property, ListSortDirection direction)
        {
            this.property = property;
            this.direction = direction;
        }

        public int Compare(T x, T y)
        {
            object a = x == null ? null : property.GetValue(x);
            object b = y == null ? null : property.GetValue(y);
            // Comparer.Default puts null before any value and throws when neither value implements
            // IComparable.
            int result = Comparer.Default.Compare(a, b);
            return direction == ListSortDirection.Ascending ? result : -result;
        }
    }
}
