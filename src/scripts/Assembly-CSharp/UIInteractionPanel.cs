using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace alrato
{
	/// <summary>
	/// Окно, дающее доступ к окнам инвентаря последнему с которым взаимодействовал Player.
	/// </summary>
	public class UIInteractionPanel : MonoBehaviour
	{
		/// <summary>
		/// One instance per scene. Later copies remove themselves in Awake.
		/// </summary>
		private static UIInteractionPanel s_instance = null;

		private bool 						m_pIsOpened;
		private Entity 						m_pTarget;
		private Dictionary<string, UIIPTopPanel> m_pTopPanels = new Dictionary<string, UIIPTopPanel>();


		/// <summary>
		/// Ссылка на на UIWidget с окнами, куда можно что то перекидывать
		/// Именно там должны находиться все панели
		/// </summary>
		[SerializeField] private UIWidget				m_pTopPanelsContainer;
		/// <summary>
		/// Ссылка на окно с инвентарем player'а.
		/// </summary>
		[SerializeField] private UIIPPlayerInventory	m_pPlayerInventoryWindow;
		/// <summary>
		/// Ссылка на кнопку выхода.
		/// </summary>
		[SerializeField] private UIButton				m_pBtnExit;


		/// <summary>
		/// Время в секундах для плавного движения по оси X.
		/// </summary>
		[SerializeField] private	float 				m_pOpenCloseTime = 0.45f;

		/// <summary>
		/// UIWidget компонент окна.
		/// </summary>
		private UIWidget 			m_pWidget;

		/// <summary>
		/// Время с момента начала открытия/закрытия окна.
		/// </summary>
		private	float 				m_pTimePassed;
		/// <summary>
		/// Закрывается в данный момент или нет.
		/// </summary>
		private bool				m_pClosingRightNow;

		/// <summary>
		/// Какой сейчас открыт
		/// </summary>
		private UIIPTopPanel		m_pActiveTopPanel;

		private void Awake()
		{
			if(s_instance == null)
				s_instance = this;
			else
			{
				Debug.LogError("There must be only one UIInteractionPanel instance in the scene! This copy will be destroyed: " +
				               Tools.GetFullName(transform) + "\n" +
				               "The first instance is on: " + Tools.GetFullName(s_instance.transform));
				// Only this component is destroyed, not its GameObject. The return skips all setup
				// for the copy.
				Destroy(this);
				return;
			}

			if(m_pPlayerInventoryWindow == null)
			{
				Debug.LogError("Player inventory window is not set in " + Tools.GetFullName(transform) + 
					           ". Interaction panel will not work correctly!");
			}
			if(m_pBtnExit == null)
			{
				Debug.LogError("Exit button is not set in " + Tools.GetFullName(transform) + 
				               ". Interaction panel will not work correctly!");
			}
			else
			{
				m_pBtnExit.onClick.Add(new EventDelegate(SceneUIManager.instance.CloseInteractionPanel));
			}

			m_pWidget = GetComponent<UIWidget>();
			if(m_pWidget == null)
			{
				Debug.LogError("UIInteractionPanel must be attached to the gameObject with UIWidget component! " +
				               "Interaction panel will not work!\n" + Tools.GetFullName(transform));
				// Without a widget the panel cannot slide, so the instance is withdrawn and
				// instance returns null.
				s_instance = null;
				return;
			}	
			// The panel starts one widget width to the left, off screen. At that position
			// usedScreenSpace is 0.
			transform.localPosition = new Vector3(-m_pWidget.width, 0f, transform.localPosition.z);
			if(m_pTopPanelsContainer == null)
			{
				Debug.LogError("Top panels container of UIInteractionPanel is not set! " +
				               "Interaction panel will not work!\n" + Tools.GetFullName(transform));
			}
			else
			{
				for(int i = 0; i < m_pTopPanelsContainer.transform.childCount; i++)
				{
					Transform panel = m_pTopPanelsContainer.transform.GetChild(i);
					// Inactive children are switched on first so their Awake runs before they are
					// registered. Then they are hidden again.
					if(!panel.gameObject.activeSelf)
						NGUITools.SetActive(panel.gameObject, true);

					RegisterPanel(panel.GetComponent<UIIPTopPanel>());
					NGUITools.SetActive(panel.gameObject, false);
				}
			}

			// The whole panel stays hidden until Open activates it.
			NGUITools.SetActive(gameObject, false);
		}

		private void Update()
		{
			// There is no auto-close while a close slide is running or when there is no target.
			if(m_pClosingRightNow || m_pTarget == null)
				return;
			// The panel closes on the action input, or when the player moves further than
			// INTERACTION_DISTANCE from the target.
			if(Control.actionDown || Vector3.Distance(Player.instance.transform.position, m_pTarget.transform.position) > SceneUIConsts.INTERACTION_DISTANCE)
				Close();
		}

		private void OnDisable()
		{
			// Disabling kills both slides. The closing flag is reset, or the next CloseCoroutine
			// would exit at once.
			StopAllCoroutines();
			if(m_pClosingRightNow) m_pClosingRightNow = false;
		}

		private void OnDestroy()
		{
			if(s_instance == this)
				s_instance = null;
		}

		/// <summary>
		/// Открывает панель.
		/// (UIInteractionPanel.Open())
		/// </summary>
		public void Open(string windowType, Entity target)
		{
			// With no player or no target there is nothing to show, so the panel closes instead.
			if(Player.instance == null || target == null)
			{
				Close();
				return;
			}

			// An unknown panel name leaves the current state untouched.
			if(!m_pTopPanels.ContainsKey(windowType))
			{
				Debug.LogError("Panel \"" + windowType + "\" is not registered in UIInteractionPanel!\n" + 
				               Tools.GetFullName(transform));
				return;
			}
			
			m_pTarget = target;
			// Switching panels while one is active: if a close slide is running, it is turned back
			// into an opening slide.
			if(m_pActiveTopPanel != null)
			{
				m_pActiveTopPanel.Close();
				if(m_pClosingRightNow)
				{
					// Закрытие окна вернет его положение в начало если не остановить открытие окна
					m_pTimePassed = m_pOpenCloseTime - m_pTimePassed;
					StopCoroutine("CloseCoroutine");
					m_pClosingRightNow = false;
					if(enabled) StartCoroutine("OpenCoroutine");
				}
			}
			else 
			{
				// The object has to be active before the coroutine starts, since Unity cannot run
				// coroutines on an inactive object.
				NGUITools.SetActive(gameObject, true);
				StartCoroutine("OpenCoroutine");
			}

			
			m_pActiveTopPanel = m_pTopPanels[windowType];
			if(m_pPlayerInventoryWindow != null)
				m_pPlayerInventoryWindow.Open(Player.instance);
			m_pTopPanels[windowType].Open(m_pTarget);
			m_pIsOpened = true;
			SceneUIManager.state = UIState.SidePanel;
		}

		/// <summary>
		/// Закрывает панель
		/// </summary>
		public void Close()
		{
			// A disabled component cannot start the close coroutine, so Close does nothing.
			if(!enabled)
				return;
			if(AmountSelector.instance != null && AmountSelector.instance.isOpened)
				AmountSelector.instance.Close();

			UIPopupWindow.CloseNotImportantPopups();

			// A nonzero time with no close running means an opening slide is in progress. It is
			// reversed by mirroring, e.g. 0.10 s into a 0.45 s open becomes 0.35 s of closing.
			if(!m_pClosingRightNow && m_pTimePassed != 0f)
			{
				// Открытие окна вернет его положение в закрытое если не остановить закрытие окна
				m_pTimePassed = m_pOpenCloseTime - m_pTimePassed;
				StopCoroutine("OpenCoroutine");
			}
			// Calling this again while closing is harmless. The new coroutine sees the flag and
			// stops.
			StartCoroutine("CloseCoroutine");
		}

		/// <summary>
		/// Нужно использовать только в особых случаях требующих моментального закрытия,
		/// во всех остальных случаях необходимо использовать UIInteractionPanel.Close()
		/// </summary>
		public void CloseImmediately()
		{
			// A nonzero time means one of the slides is running, so whichever one it is gets
			// stopped.
			if(m_pTimePassed != 0f)
			{
				m_pTimePassed = 0f;
				if(m_pClosingRightNow)
				{
					StopCoroutine("CloseCoroutine");
					m_pClosingRightNow = false;
				}
				else
					StopCoroutine("OpenCoroutine");
			}


			if(Player.instance != null && Player.instance.useTarget != null)
				Player.instance.FinishUse();

			if(m_pPlayerInventoryWindow != null)
				m_pPlayerInventoryWindow.Close();
			m_pActiveTopPanel.Close();
			m_pActiveTopPanel = null;

			NGUITools.SetActive(gameObject, false);
			m_pClosingRightNow = false;
			m_pIsOpened = false;
			m_pTarget = null;
			// Same off-screen start position as in Awake, so the next Open slides in from the left
			// edge.
			transform.localPosition = new Vector3(-m_pWidget.width, 0f, transform.localPosition.z);

			// The state is reset only if it is still SidePanel. A state set by something else in
			// the meantime is kept.
			if(SceneUIManager.state == UIState.SidePanel)
				SceneUIManager.state = UIState.InGame;
		}

		/// <summary>
		/// Обновляет информацию для отображения в слотах окна и в открывшемся блоке.
		/// </summary>
		public void UpdateAllSlots()
		{
			if(m_pActiveTopPanel != null)
				m_pActiveTopPanel.UpdateSlotsInfo();
			if(m_pPlayerInventoryWindow != null)
				m_pPlayerInventoryWindow.UpdateSlotsInfo();
		}

		/// <summary>
		/// Обновляет состояние колайдеров все в родительских окнах (работает рекурсивно)
		/// </summary>
		/// <param name="parent">Родительское окно.</param>
		/// <param name="colliderState">Состояние, которое следует установить</param>
		private void UpdateCollidersState(Transform parent, bool colliderState)
		{
			// Recursion descends only into children without a collider. A child with a collider is
			// toggled, but its descendants are not visited. The parent itself is never changed.
			for(int i = 0; i < parent.childCount; i++)
			{
				Transform ch = parent.GetChild(i);
				if(ch.collider == null){
					UpdateCollidersState(ch, colliderState);
					continue;
				}
				if(ch.collider.enabled != colliderState)
					ch.collider.enabled = colliderState;
			}
		}

		private bool RegisterPanel(UIIPTopPanel panel)
		{
			if(panel == null)
				return false;
			if(m_pTopPanels.ContainsKey(panel.panelName))
			{
				Debug.LogError("UIIPTopPanel \"" + panel.panelName + "\" already registered! " +
				               "Maybe something wrong with UI structure and panels was duplicated.\n" + 
				               "Registered panel's gameObject: " + Tools.GetFullName(m_pTopPanels[panel.panelName].transform) + "\n" +
				               "Error emmiter gameObject: " + Tools.GetFullName(panel.transform) + "\n");
				return false; // Если такая панелька уже есть, то она регистрироваться не будет
			}
			m_pTopPanels.Add(panel.panelName, panel);
			return true;
		}
			
		// просто для красоты
		private float MoveFunction(float x)
		{
			// Ease-out curve. At half the time, sqrt(0.5) ≈ 0.71 of the distance is already
			// covered.
			return Mathf.Sqrt(x);
		}
		
		private IEnumerator OpenCoroutine()
		{

			// Colliders are on for an opening panel. CloseCoroutine turns them off for the whole
			// close slide.
			UpdateCollidersState(transform, true);
			// Time starts at one frame's delta instead of 0, because 0 means "no slide running" to
			// Close and CloseImmediately.
			if(m_pTimePassed == 0f) 
				m_pTimePassed = CoreManager.deltaTime;
			while(m_pTimePassed < m_pOpenCloseTime)
			{
				// With width 400 and t/T = 0.25: sqrt gives 0.5, so x = -400 + 200 = -200.
				transform.localPosition = new Vector3(-m_pWidget.width + m_pWidget.width * MoveFunction(m_pTimePassed / m_pOpenCloseTime),
				                                      0f,
				                                      transform.localPosition.z);
				yield return null;
				m_pTimePassed += CoreManager.deltaTime;
			}
			// The last frame can stop short of the end, so the position is snapped to fully open.
			transform.localPosition = new Vector3(0f, 
			                                      0f, 
			                                      transform.localPosition.z); // По идее должно быть пофиг
			m_pTimePassed = 0f;
		}



		private IEnumerator CloseCoroutine()
		{
			// Guards against a second close slide running at the same time.
			if(m_pClosingRightNow)
				yield break;
			m_pClosingRightNow = true;

			UpdateCollidersState(transform, false);
			if(m_pTimePassed == 0f) 
				m_pTimePassed = CoreManager.deltaTime;
			while(m_pTimePassed < m_pOpenCloseTime)
			{
				transform.localPosition = new Vector3(-m_pWidget.width * MoveFunction(m_pTimePassed / m_pOpenCloseTime),
				                                      0f,
				                                      transform.localPosition.z);
				yield return null;
				m_pTimePassed += CoreManager.deltaTime;
			}
			// When the slide ends, CloseImmediately does the teardown and clears the closing flag.
			CloseImmediately();
		}
		
		public static UIInteractionPanel instance { get { return s_instance; } }
		public static float usedScreenSpace
		{
			// This is the visible width. With width 400, fully open is 0 + 400 = 400 and hidden is
			// -400 + 400 = 0.
			get {return s_instance == null ? 0f : s_instance.transform.localPosition.x + s_instance.m_pWidget.width;}
		}
		public bool isOpened {get {return m_pIsOpened;}}
	}
}
