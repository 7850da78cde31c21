/*
 * Turns every change made through the Collection<T> API into a CollectionChanged event: inserts
 * and removals report the single item with its index, while replacing an item or clearing reports
 * Reset with no items and index -1.
 */
using App.Base;

namespace App.Presentation
{
    /// <summary>
    /// A list that tells its observers which items were added or removed, or that it was cleared.
    /// </summary>
    internal class ObservableList<T> : System.Collections.ObjectModel.Collection<T>, ICollectionChangeSource
    {
        public event CollectionChangedHandler CollectionChanged;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Raise(new CollectionChangedEventArgs(CollectionChangeAction.Add, new T[] { item }, index));
        }

        protected override void RemoveItem(int index)
        {
            // The item is read before the base removal, since afterwards the index points at the
            // next item or is out of range.
            T item = this[index];
            base.RemoveItem(index);
            Raise(new CollectionChangedEventArgs(CollectionChangeAction.Remove, new T[] { item }, index));
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            // A replacement is reported as a Reset, not as a Remove followed by an Add.
            Raise(new CollectionChangedEventArgs(CollectionChangeAction.Reset, null, -1));
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            Raise(new CollectionChangedEventArgs(CollectionChangeAction.Reset, null, -1));
        }

        private void Raise(CollectionChangedEventArgs e)
        {
            // Copying the handler to a local first keeps the null check and the call on the same
            // delegate.
            CollectionChangedHandler handler = CollectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
