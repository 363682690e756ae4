using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PowerTrackMobile.Helpers
{
	/// <summary>
	/// A group of items under a key, as a grouped ListView shows them.
	/// </summary>
	public class Grouping<K, T> : ObservableCollection<T>
	{
		public K Key { get; private set; }

		public Grouping(K key, IEnumerable<T> items) : base(items)
		{
			Key = key;
		}
	}
}
