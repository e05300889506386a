/*
 * Observable list of items that also carries a Key, for use as one group in a grouped list. Items
 * can be passed in at construction, or the group can start empty.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ComanderoMovil.Helpers
{
    public class GroupingHelper<K, T> : ObservableCollection<T>
    {
        internal object nombre;

        public K Key { get; set; }

        // constructor for initial grouping purposes
        public GroupingHelper(K key, IEnumerable<T> items)
        {
            Key = key;
            // Adds through the inner Items list, so no CollectionChanged event is raised while the
            // group is filled; a null items argument throws here.
            foreach (var item in items)
                this.Items.Add(item);
        }

        // constructor for regrouping

        public GroupingHelper(K key)
        {
            Key = key;
        }
    }
}
