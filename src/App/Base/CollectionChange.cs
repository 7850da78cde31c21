using System;
using System.Collections;

namespace App.Base
{
    internal enum CollectionChangeAction
    {
        Add,
        Remove,
        Reset,
    }

    /// <summary>
    /// Which items a collection change touched and where: new items for Add, old items for Remove.
    /// </summary>
    internal class CollectionChangedEventArgs : EventArgs
    {
        private static readonly IList None = new object[0];

        public CollectionChangedEventArgs(CollectionChangeAction action, IList items, int index)
        {
            Action = action;
            NewItems = action == CollectionChangeAction.Add ? items : None;
            OldItems = action == CollectionChangeAction.Remove ? items : None;
            NewStartingIndex = OldStartingIndex = index;
        }

        public CollectionChangeAction Action { get; private set; }

        public IList NewItems { get; private set; }

        public int NewStartingIndex { get; private set; }

        public IList OldItems { get; private set; }

        public int OldStartingIndex { get; private set; }
    }

    internal delegate void CollectionChangedHandler(object sender, CollectionChangedEventArgs e);

    /// <summary>
    /// A collection that reports its changes.
    /// </summary>
    internal interface ICollectionChangeSource
    {
        event CollectionChangedHandler CollectionChanged;
    }
}
