/*
 * Pair holds two mutable values compared by value, and PairHashSet stores pairs by that equality
 * and a hash of both values. The extensions add null-tolerant emptiness checks, a dictionary
 * lookup that returns the default instead of failing, and forwards to Tools and Tr.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace alrato
{
	public class Pair<T, U>
	{
		private T m_pFirst;
		private U m_pSecond;

		public Pair() {}
		public Pair(T first, U second)
		{
			m_pFirst	= first;
			m_pSecond	= second;
		}

		/// <summary>
		/// Only a Pair with the same type arguments can match, so null or any other object gives
		/// false.
		/// </summary>
		public override bool Equals(object obj)
		{
			Pair<T, U> pair = obj as Pair<T, U>;
			if (pair == null)
			{
				return false;
			}

			return Equals(pair);
		}
		public bool Equals(Pair<T, U> other)
		{
			// The two-argument Equals is object.Equals, so two null members count as equal.
			return other != null && Equals(m_pFirst, other.first) && Equals(m_pSecond, other.second);
		}
		/// <summary>
		/// Changing first or second of a pair already in a PairHashSet changes this hash, so remove
		/// the pair first.
		/// </summary>
		public override int GetHashCode()
		{
			return HashCode.GetHashCode(m_pFirst, m_pSecond);
		}

		public T first
		{
			get
			{
				return m_pFirst;
			}
			set
			{
				m_pFirst = value;
			}
		}
		public U second
		{
			get
			{
				return m_pSecond;
			}
			set
			{
				m_pSecond = value;
			}
		}
	}

	public class PairHashSet<T, U> : HashSet<Pair<T, U>>
	{
		public PairHashSet() : base() {}
	}
}

namespace alrato
{
	public static class HashCode
	{
		public static int GetHashCode(object a, object b)
		{
			return System.HashCode.Combine(a, b);
		}
	}

	public static partial class Extensions
	{
		public static bool IsEmpty<T>(this ICollection<T> collection)
		{
			return collection == null || collection.Count == 0;
		}

		public static bool IsEmpty(this string text)
		{
			return string.IsNullOrEmpty(text);
		}

		public static V TryGetValue<K, V>(this Dictionary<K, V> dictionary, K key)
		{
			V value;
			// The null check keeps Dictionary.TryGetValue from throwing, and a missing key in a
			// Dictionary<string, int> gives 0.
			if (key != null && dictionary.TryGetValue(key, out value))
				return value;

			return default(V);
		}

		public static string GetFullName(this Transform transform)
		{
			return Tools.GetFullName(transform);
		}

		public static string T(this string text)
		{
			return Tr.T(text);
		}
	}
}
