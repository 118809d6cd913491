/*
 * Base class for popup windows, with one static list of open popups shared by every subclass. Open
 * and Close add and remove the window, move SceneUIManager.state between InGame and PopupWindow,
 * and recompute whether any open popup blocks background actions. CloseNotImportantPopups closes
 * each open popup whose isImportant is false.
 */
using System.Collections.Generic;
using UnityEngine;

namespace alrato
{
	public abstract class UIPopupWindow : UIWindow
	{
		private static List<UIPopupWindow> s_openedPopups = new List<UIPopupWindow>();
		private static GameObject s_instancesContainer = null;

		public static List<UIPopupWindow> openedPopups {get {return s_openedPopups;}}
		public static GameObject instancesContainer
		{
			get 
			{
				if(s_instancesContainer == null)
				{
					if(SceneUIManager.instance != null && SceneUIManager.instance.poolRoot != null)
					{
						// The container is created the first time it is read, under the pool root
						// of the scene UI manager; until that root exists the getter returns null.
						s_instancesContainer = NGUITools.AddChild(SceneUIManager.instance.poolRoot.gameObject);
						s_instancesContainer.name = "PopupInstances";
					}
					else return null;
				}

				return s_instancesContainer;
			}
		}

		/// <summary>
		/// Важное окно не сможет быть закрыто при нажатии на пустую полоску ui фокуса,
		/// а так же оно не будет закрываться при вызове CloseNotImportantPopups.
		/// </summary>
		/// <value><c>true</c> if is important; otherwise, <c>false</c>.</value>
		public abstract bool	isImportant		{get;}
		public abstract bool	isOpenedOnlyWhilePlayerAlive {get;}
		public abstract bool	blockBackgroundActions {get;}

		public override void Open ()
		{
			base.Open ();
			// Only the InGame state is switched to PopupWindow, so opening a popup over a side
			// panel keeps that state.
			if(SceneUIManager.state == UIState.InGame)
				SceneUIManager.state = UIState.PopupWindow;
			if(!s_openedPopups.Contains(this))
				s_openedPopups.Add(this);
			CheckBGActionsBlock();
		}

		public override void Close ()
		{
			s_openedPopups.Remove(this);
			CheckBGActionsBlock();
			if(s_openedPopups.Count == 0 && SceneUIManager.state == UIState.PopupWindow)
				SceneUIManager.state = UIState.InGame;
			base.Close ();
		}

		/// <summary>
		/// Закрывает все неважные окна.
		/// </summary>
		/// <returns>The number of windows closed</returns>
		public static int CloseNotImportantPopups()
		{
			int res = 0;
			// Walks backwards because each Close removes its popup from the list; the bounds check
			// covers a Close that shrinks the list by more than one.
			for (int i = s_openedPopups.Count - 1; i >= 0; i--) 
			{
				if(i < s_openedPopups.Count && !s_openedPopups[i].isImportant)
				{
					s_openedPopups[i].Close();
					res++;
				}
			}
			return res; 
		}

		private void CheckBGActionsBlock()
		{
			if(WindowDetector.instance == null)
				return;		

			var win = WindowDetector.instance;
			bool blocked = false;
			for (int i = 0; i < s_openedPopups.Count; i++) 
			{
				if(s_openedPopups[i].blockBackgroundActions)
				{
					blocked = true;
					break; 
				}
			}
			// The blocker stays on while any open popup still blocks, so closing one blocking
			// popup does not clear it if another remains.
			if(win.popupBlockerOn != blocked)win.popupBlockerOn = blocked;
		}
	}
}
