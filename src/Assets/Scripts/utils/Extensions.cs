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
			return m_pFirst.Equals(other.first) && m_pSecond.Equals(other.second);
		}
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
