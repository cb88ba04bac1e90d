/*
 * A Hashtable capped at MaxElements, where zero means no cap. Adding a new key at the cap first
 * removes the key the enumerator yields first, which follows hash order, not insertion order.
 * Writes through the indexer go through Add.
 */
using System.Collections;

namespace Alvono.Obretix.Utility
{
	public class LimitedHashtable : Hashtable {
		public int MaxElements;

		public override object this[object key]
		{
			get {
				return base[key];
			}
			set {
				Add(key, value);
			}
		}

		public LimitedHashtable() {
		}

		public LimitedHashtable(int maxElements) {
			this.MaxElements = maxElements;
		}

		public override void Add(object key, object value) {
			if (ContainsKey(key))
				base[key] = value;
			else {
				if ((MaxElements > 0) && (Count >= MaxElements)) {
					IEnumerator keys = Keys.GetEnumerator();
					if (keys.MoveNext())
						Remove(keys.Current);
				}
				base.Add(key, value);
			}
		}
	}

}
