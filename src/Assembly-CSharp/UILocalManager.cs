using UnityEngine;
using System.Collections.Generic;

namespace alrato
{
	/// <summary>
	/// UI local manager lets you manage your UI components by disabling all other UI managers when activated.
	/// </summary>
	[RequireComponent(typeof(UIInputManager))]
	[AddComponentMenu("CyroZo/UI/Local Manager")]
	public sealed class UILocalManager : MonoBehaviour, IApplySettings, ILinkable
	{
		/// <summary>
		/// Position in list of all UILocalManagers. Used in \a UpdateListPos() when UILocalManager is deleted.
		/// </summary>
		public int posInList
		{
			get
			{
				return m_pPosInList;
			}
		}

		public void UpdateListPos(int deleted)
		{
			// Only managers after the removed one shift down. Removing position 1 from [0,1,2]
			// turns position 2 into 1.
			if (m_pPosInList > deleted) --m_pPosInList;
		}
		
		public bool OnApplySettings(SettingsType settingsType, Value settings)
		{
			return true;
		}
		
		public void DestroyLinks()
		{
			foreach (ILinkable linkable in m_pLinks)
				linkable.DestroyLink(this);
			
			OnDestroyLinks(m_pLinks);
			
			m_pLinks.Clear();
		}
		
		public void CreateLink(ILinkable another)
		{
			if (!m_pLinks.Contains(another))
			{
				m_pLinks.Add(another);
				OnCreateLink(another);
			}
		}
		
		public void DestroyLink(ILinkable another)
		{
			if (m_pLinks.Remove(another))
			{
				List<ILinkable> removedLinks = new List<ILinkable>();
				
				removedLinks.Add(another);
				
				OnDestroyLinks(removedLinks);
			}
		}
		
		public void OnCreateLink(ILinkable another)
		{
		}
		
		public void OnDestroyLinks(List<ILinkable> links)
		{
		}
		
		public void OnDespawn(List<ILinkable> links)
		{
		}
		
		void Awake()
		{
			Tools.CreateLink(this, UIManager.instance);
			
			// posInList equals this manager's index in s_localManagerList. UpdateListPos keeps it
			// equal after removals.
			m_pPosInList = s_localManagerList.Count;
			
			s_localManagerList.Add(this);
		}
		
		void OnEnable()
		{
			foreach (UILocalManager uil in s_localManagerList)
			{
				// Enabling one manager disables every other one. They are compared by list
				// position, not by reference.
				if (uil.posInList != m_pPosInList ) uil.enabled = false;
			}
		}
		
		void OnDestroy()
		{
			DestroyLinks();
			
			// This must be removed before the shift, so the remaining positions match the list
			// indices again.
			s_localManagerList.Remove(this);
			
			foreach (UILocalManager uil in s_localManagerList)
			{
				uil.UpdateListPos(m_pPosInList);
			}
		}
		
		private int m_pPosInList = -1;
		
		private List<ILinkable> m_pLinks = new List<ILinkable>();
		
		/// <summary>
		/// List of all UILocalManagers, where only one UILocalManager is enabled.
		/// </summary>
		private static List<UILocalManager> s_localManagerList = new List<UILocalManager>();
	}
}
