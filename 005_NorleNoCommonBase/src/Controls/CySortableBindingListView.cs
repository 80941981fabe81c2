/*
 * Keeps a BindingList whose contents are a rebuilt view of a separate source sequence. Each
 * rebuild clears the list, refills it from the source either as given or sorted, and ends with one
 * Reset notification. ApplySortCore and RemoveSortCore, which BindingList invokes through
 * ApplySort and RemoveSort, store the sort settings and rebuild. UpdateView with a collection
 * swaps the source and rebuilds. The source is kept by reference and re-enumerated on every
 * rebuild.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace NorleNo.Common.Base.Controls
{
    public class CySortableBindingListView<T> : BindingList<T>
    {
        protected bool SupportsSorting
        {
            get
            {
                return m_supprotsSorting;
            }
            // Changing the flag triggers a rebuild. SupportsSortingCore reports this same flag to
            // BindingList.
            set
            {
                if (m_supprotsSorting != value)
                {
                    m_supprotsSorting = value;
                    UpdateView();
                }
            }
        }

        protected override bool IsSortedCore
        {
            get { return m_isSorted; }
        }

        protected override ListSortDirection SortDirectionCore
        {
            get { return m_sortDirection; }
        }

        protected override PropertyDescriptor SortPropertyCore
        {
            get { return m_sortByProperty; }
        }

        protected override bool SupportsSortingCore
        {
            get { return m_supprotsSorting; }
        }

        public CySortableBindingListView()
            : this(new T[] { })
        { }

        /// <summary>
        /// Populates the list immediately through DoUnSortedView. The collection must not be null,
        /// because that first rebuild enumerates it with foreach.
        /// </summary>
        public CySortableBindingListView(IEnumerable<T> collection)
        {
            m_originalData = collection;
            m_sortByProperty = null;
            m_sortDirection = ListSortDirection.Ascending;
            m_isSorted = false;
            m_supprotsSorting = true;
            DoUnSortedView();
        }

        /// <summary>
        /// Performs a case-sensitive linear search over T's descriptors and returns null when no
        /// name matches.
        /// </summary>
        protected PropertyDescriptor GetPropDescriptor(string propertyName)
        {
            Type type = typeof(T);
            PropertyDescriptorCollection itemProperties = TypeDescriptor.GetProperties(type);
            foreach (PropertyDescriptor descriptor in itemProperties)
            {
                if (descriptor.Name == propertyName)
                {
                    return descriptor;
                }
            }
            return null;
        }

        void m_bindableList_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (IsSortedCore)
            {
                DoSortedView();
            }
            else
                DoUnSortedView();
        }

        protected virtual IEnumerable<T> GetItems()
        {
            if (m_isSorted)
            {
                return GetSortedItems();
            }
            else
                return GetUnSortedItems();
        }

        public void UpdateView(IEnumerable<T> collection)
        {
            m_originalData = collection;
            UpdateView();
        }

        /// <summary>
        /// Clear and each base.Add can raise their own BindingList notifications. The final Reset
        /// tells bound controls to re-read the whole list.
        /// </summary>
        protected void UpdateView()
        {
            this.Clear();

            IEnumerable<T> datas = GetItems();
            foreach (T data in datas)
            {
                base.Add(data);
            }

            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// Clearing the property and resetting the direction to Ascending makes SortPropertyCore
        /// null and SortDirectionCore Ascending while the view is unsorted.
        /// </summary>
        private void DoUnSortedView()
        {
            m_sortByProperty = null;
            m_sortDirection = ListSortDirection.Ascending;
            m_isSorted = false;
            UpdateView();
        }

        private void DoSortedView()
        {
            m_isSorted = true;
            UpdateView();
        }

        private IEnumerable<T> GetUnSortedItems()
        {
            return m_originalData;
        }

        /// <summary>
        /// Keys each item by itself when there is no sort property, otherwise by that property's
        /// value. The sort runs lazily, when UpdateView enumerates the result.
        /// </summary>
        private IEnumerable<T> GetSortedItems()
        {
            List<CySortedPair<CySortKey, T>> list = new List<CySortedPair<CySortKey, T>>();
            if (m_sortByProperty == null)
            {
                foreach (T data in m_originalData)
                {
                    list.Add(new CySortedPair<CySortKey, T>(new CySortKey(data), data));
                }
            }
            else
            {
                foreach (T data in m_originalData)
                {
                    list.Add(new CySortedPair<CySortKey, T>(new CySortKey(m_sortByProperty.GetValue(data)), data));
                }
            }

            // Sort is called without a comparer, so the pair type must be comparable. The order of
            // equal keys is not guaranteed.
            list.Sort();
            if (m_sortDirection == ListSortDirection.Ascending)
            {
                foreach (CySortedPair<CySortKey, T> pair in list)
                {
                    yield return pair.Second;
                }
            }
            else
            {
                // Descending walks the ascending list backwards. Example: keys 3, 1, 2 sort to 1,
                // 2, 3 and are yielded as 3, 2, 1.
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    yield return list[i].Second;
                }
            }
        }

        /// <summary>
        /// A null prop is accepted and sorts the items by themselves.
        /// </summary>
        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            m_sortByProperty = prop;
            m_sortDirection = direction;
            DoSortedView();
        }

        protected override void RemoveSortCore()
        {
            DoUnSortedView();
        }

        /// <summary>
        /// The class only reads this sequence and never adds to or removes from it.
        /// </summary>
        private IEnumerable<T> m_originalData;
        private ICyBindableList<T> m_bindableList;
        private PropertyDescriptor m_sortByProperty;
        private ListSortDirection m_sortDirection;
        private bool m_isSorted;
        private bool m_supprotsSorting;
    }
}
