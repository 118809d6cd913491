/*
 * Keeps a stack of pregenerated GUIDs. Init fills it with 4096, New pops one and adds 256 when the
 * stack is empty, and RefreshPreCreated tops it back up to 4096. Add pushes a uid back for reuse
 * and returns false if it does not parse. Generate bypasses the pool.
 */
using System;
using System.Collections.Generic;

namespace alrato
{
	public sealed class Uid : Singleton<Uid>
	{
		private const int PRE_CREATED_COUNT = 4096;
		private const int ADDING_COUNT = 256;
		
		private Stack<Guid> m_pGuids = new Stack<Guid>();

		// Protected methods
		protected override void Init()
		{
			GenerateNewCount(PRE_CREATED_COUNT);
		}
		
		private void GenerateNewCount(int count)
		{
			while (count-- > 0)
			{
				m_pGuids.Push(Guid.NewGuid());
			}
		}
		
		// Public methods
		public static void RefreshPreCreated()
		{
			int count = PRE_CREATED_COUNT - instance.m_pGuids.Count;
			if (count > 0)
			{
				instance.GenerateNewCount(count);
			}
		}

		public static string New()
		{
			if (instance.m_pGuids.Count == 0)
			{
				instance.GenerateNewCount(ADDING_COUNT);
			}
			
			return instance.m_pGuids.Pop().ToString();
		}

		public static bool Add(string uid)
		{
			try
			{
				instance.m_pGuids.Push(new Guid(uid));
				return true;
			}
			catch {}
			
			return false;
		}
		
		public static string Generate()
		{
			return Guid.NewGuid().ToString();
		}
	}
}
