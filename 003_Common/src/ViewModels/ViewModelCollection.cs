using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Common.ViewModels
{
    /// <summary>
    /// Observable list whose change events go through UIBoundary.SafeInvoke, so handlers are raised
    /// by that helper rather than straight from the caller's thread.
    /// </summary>
    public class ViewModelCollection<T> : ObservableCollection<T>, IUIBoundary
    {
        /// <summary>
        /// Redeclared so OnCollectionChanged can raise it through UIBoundary; handlers added here
        /// are not attached to the base class event.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        public ViewModelCollection() : base()
        {
        }

        public ViewModelCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        public ViewModelCollection (List<T> collection) :base(collection)
        { }

        /// <summary>
        /// Adds a set of elements, then refreshes the collection
        /// </summary>
        /// <param name="range"></param>
        public void AddRange(IEnumerable<T> range)
        {
            // Adds to the inner list directly, so no per-item events fire; one Reset is raised
            // afterwards instead.
            foreach (var element in range)
                this.Items.Add(element);

            ForceRefresh();
        }
        /// <summary>
        /// Resets the collection with another range
        /// </summary>
        /// <param name="range"></param>
        public void Reset(IEnumerable<T> range)

        {
            // Clearing the inner list raises no event; the Reset raised by AddRange covers both
            // the clear and the adds.
            this.Items.Clear();
            AddRange(range);
        }

        /// <summary>
        /// Removes a set of elements that exist in both parameters 
        /// </summary>
        /// <param name="range"></param>
        public void RemoveRange(IEnumerable<T> range)
        {
            // Elements not present are skipped silently, and only the first match of a duplicate
            // is removed per occurrence in range.
            foreach (var element in range)
                this.Items.Remove(element);

            ForceRefresh();
        }

        /// <summary>
        /// raises collection change notification
        /// </summary>
        /// <param name="e">eventargs that contains the changes</param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // BlockReentrancy makes a handler that modifies this collection during the
            // notification throw instead of recursing.
            using (BlockReentrancy())
                UIBoundary.SafeInvoke(CollectionChanged, this, e);
        }

        /// <summary>
        /// force refresh the ui
        /// </summary>
        public void ForceRefresh()
        {
            // The Count and indexer notifications go out before the Reset so bindings read the new
            // values.
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
