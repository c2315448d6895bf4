/*
 * Keeps an ObservableCollection in step with a fresh list, raising item-level removes, moves,
 * inserts and replacements. UpdateRange first drops items that have no equivalent in the new list.
 * It then walks the new list in order, moving found items into place and inserting the rest. The
 * optional callback decides whether a matched item is kept or replaced.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace bravirix.Common.Helpers
{
    /// <summary>
    /// An observable list that takes a new list in place: items found again (by the equivalence)
    /// are kept and updated, the rest are removed, the new ones added in the new order.
    /// </summary>
    public class ObservableListCollection<T> : ObservableCollection<T>
    {
        private readonly IEqualityComparer<T> equivalence;
        /// <summary>
        /// Given the kept item and its new counterpart. Returning false replaces the old item with
        /// the new one; with no callback, the old instance always stays.
        /// </summary>
        private readonly Func<T, T, bool> updateCallback;

        public ObservableListCollection(IEnumerable<T> items, IEqualityComparer<T> equivalence = null, Func<T, T, bool> updateCallback = null)
            : base(items)
        {
            this.equivalence = equivalence ?? EqualityComparer<T>.Default;
            this.updateCallback = updateCallback;
        }

        public void UpdateRange(IEnumerable<T> items)
        {
            var list = items.ToList();
            // Runs backwards so RemoveAt does not shift entries still to be checked.
            for (int i = Count - 1; i >= 0; i--)
            {
                if (!list.Contains(this[i], equivalence))
                {
                    RemoveAt(i);
                }
            }

            for (int i = 0; i < list.Count; i++)
            {
                // The search starts at i because positions before i already hold the new list's
                // first items. For example, old [A,B,C] and new [C,A]: B is removed, C moves from
                // 1 to 0, and A is then found at 1.
                int index = IndexOf(list[i], i);
                if (index < 0)
                {
                    Insert(i, list[i]);
                    continue;
                }
                if (index != i)
                {
                    Move(index, i);
                }
                if (updateCallback != null && !updateCallback(this[i], list[i]))
                {
                    this[i] = list[i];
                }
            }
        }

        private int IndexOf(T item, int start)
        {
            for (int i = start; i < Count; i++)
            {
                if (equivalence.Equals(this[i], item))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
