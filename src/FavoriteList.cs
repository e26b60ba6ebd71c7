/*
 * This list ignores an item it already contains and, once it holds MaxItems entries, drops the
 * oldest before appending.
 */
using System.Collections.Generic;

namespace SYTAREX.Services
{
    class FavoriteList<T> : List<T>
    {
        new public void Add(T item)
        {
            if (Contains(item)) return;
            if (Count == MaxItems)
                RemoveAt(0);
            base.Add(item);
        }

        public int MaxItems = 10;

    }
}
