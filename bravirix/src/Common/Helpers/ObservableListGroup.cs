/*
 * A keyed list for grouped display. The base is built empty and filled through UpdateRange only
 * after Key is set, and the comparer and update callback are passed through to the base.
 */
using System.Collections.Generic;
using System.Linq;

namespace bravirix.Common.Helpers
{
    public class ObservableListGroup<TKey, TItem> : ObservableListCollection<TItem>
    {
        public TKey Key { get; }

        public ObservableListGroup(TKey key, IEnumerable<TItem> items, IEqualityComparer<TItem> equivalence = null, System.Func<TItem, TItem, bool> updateCallback = null) : base(Enumerable.Empty<TItem>(), equivalence, updateCallback)
        {
            Key = key;
            UpdateRange(items);
        }
    }
}
