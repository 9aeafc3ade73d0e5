/*
 * Keys a Dictionary by a pair of values. Each two-argument member wraps the pair in a new Tuple,
 * whose component-wise equality makes equal pairs meet, then defers to Dictionary, so Add throws
 * on a duplicate pair and the getter throws on a missing one.
 */
using System;
using System.Collections.Generic;

namespace Lanvonor.Extensions
{
	public class TupleKeyDictionary<T1, T2, TValue> : Dictionary<Tuple<T1, T2>, TValue>
	{
		public TValue this[T1 t1, T2 t2]
		{
			get { return base[new Tuple<T1, T2>(t1, t2)]; }
			set { base[new Tuple<T1, T2>(t1, t2)] = value; }
		}

		public void Add(T1 t1, T2 t2, TValue value)
		{
			base.Add(new Tuple<T1, T2>(t1, t2), value);
		}

		public void Remove(T1 t1, T2 t2)
		{
			base.Remove(new Tuple<T1, T2>(t1, t2));
		}

		public bool ContainsKey(T1 t1, T2 t2)
		{
			return base.ContainsKey(new Tuple<T1, T2>(t1, t2));
		}

		public bool TryGetValue(T1 t1, T2 t2, out TValue value)
		{
			return base.TryGetValue(new Tuple<T1, T2>(t1, t2), out value);
		}
	}
}
