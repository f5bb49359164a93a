/*
 * Wraps a ViewModelCollection as an enumerable, exposing the items, their count and an
 * ItemsUpdated event that derived classes raise through RaiseItemsUpdate. Clear disposes each item
 * before emptying the collection, so items must not be used after it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common.ViewModels;

namespace gardaLia.ViewModels.Phonebook
{
    public class EnumerableCallList<T> : ViewModelBase, IEnumerable<T> where T : ViewModelBase
    {
        #region Events

        public event Action ItemsUpdated;

        #endregion

        protected ViewModelCollection<T> BackingCallList = new ViewModelCollection<T>();

        /// <summary>
        /// Gets the list as a ViewModelCollection.
        /// </summary>
        public ViewModelCollection<T> ListItems
        {
            get { return this.BackingCallList; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return BackingCallList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return BackingCallList.GetEnumerator();
        }

        public int ItemCount
        {
            get { return BackingCallList.Count; }
        }

        protected void RaiseItemsUpdate()
        {
            ItemsUpdated?.Invoke();
        }


        /// <summary>
        /// Items are disposed while still in the collection, then all removed in one Clear call.
        /// </summary>
        public virtual void Clear()
        {
            foreach (T item in BackingCallList)
            {
                item.Dispose();
            }
            BackingCallList.Clear();
        }

    }
}
