using UnityEngine;

namespace alrato
{
	/// <summary>
	/// Базовый класс всех окон пользовательского интерфейса.
	/// </summary>
	[RequireComponent(typeof(UIRect))]
	public abstract class UIWindow : CoreObject
	{
		/// <summary>
		/// Filled lazily by the widget getter.
		/// </summary>
		protected UIWidget	m_pWidget;

		/// <summary>
		/// Было ли окно активировано.
		/// </summary>
		protected bool		m_pAwakened;

		/// <summary>
		/// Открыто ли при инициализации окна. Заставляет установить параметр при первой активации окна
		/// и деактивировать все приколы, которые уже были установлены из инспектора
		/// </summary>
		protected bool		m_pOpened;

		/// <summary>
		/// Отображается ли в настоящий момент окно
		/// </summary>
		protected bool		m_pVisible;

		public event EventDelegate.Callback OpenCallback;
		public event EventDelegate.Callback CloseCallback;

		protected override void Awake()
		{
			base.Awake();
			// Starts as visible so that setting isVisible to false below is not skipped as "no
			// change" and really deactivates the object.
			if(!m_pVisible)m_pVisible = true;
			// Without a widget the component removes itself, and awakened stays false.
			if(widget == null)
			{
				Debug.LogError("UIWindow component can be added only to gameObjects with UIWidget component!\n" +
				               Tools.GetFullName(m_pTransform));
				Destroy(this);
				return;
			}
			UpdateLang();
			// Windows not opened before Awake are hidden. A window opened earlier stays shown.
			if(!m_pOpened)
				isVisible = false;
			m_pAwakened = true;
		}

		/// <summary>
		/// Открывает окно.
		/// </summary>
		public virtual void Open()
		{
			// Open and Close are no-ops when already in that state, so the callbacks fire only on
			// a real change.
			if(m_pOpened)
				return;

			m_pOpened = true;
			isVisible = true;
			OnOpen();
		}

		/// <summary>
		/// Закрывает окно.
		/// </summary>
		public virtual void Close()
		{
			if(!m_pOpened)
				return;
			// Hidden before the flag is cleared and CloseCallback runs.
			isVisible = false;
			m_pOpened = false;
			OnClose();
		}

		private void OnOpen()
		{
			if(OpenCallback != null) OpenCallback();
		}

		private void OnClose()
		{
			if(CloseCallback != null) CloseCallback();
		}

		/// <summary>
		/// Обновляет информацию для отображения в слотах окна
		/// </summary>
		public virtual void UpdateSlotsInfo()
		{
			return;
		}

		/// <summary>
		/// Обновляет все текстовые поля в окне, которые параметр локализуемы
		/// </summary>
		public virtual void UpdateLang()
		{
			return;
		}
			
		/// <summary>
		/// Один из типов объектов CoreObject. Возвращает CoreObject.window
		/// </summary>
		/// <value>UIWindow = 1.</value>
		public override int objectType
		{
			get {return (int)CoreObjectType.window;}
		}
		/// <summary>
		/// Окно должно быть проинициализированно при помощи Unity вызовом функции Awake
		/// </summary>
		/// <value>Было-ли окно активировано.</value>
		public bool awakened
		{
			get {return m_pAwakened;}
		}
		/// <summary>
		/// Открыто ли окно
		/// </summary>
		/// <value>Открыто ли окно.</value>
		public bool isOpened
		{
			get {return m_pOpened;}
		}
		/// <summary>
		/// Показывает, видимо ли окно.
		/// </summary>
		/// <value>Видимо ли окно.</value>
		public bool isVisible
		{
			get{return m_pVisible;}
			protected set
			{
				// Setting the current value again does not touch the GameObject.
				if(value == isVisible)  
					return;
				if(value)
				{
					NGUITools.SetActive(gameObject, true);
					m_pVisible = true;
				}
				else
				{
					NGUITools.SetActive(gameObject, false);
					m_pVisible = false;
				}
			}
		}
		/// <summary>
		/// Ссылка на UIWidget окна. 
		/// !!Окно без UIWidget создано быть не может!!
		/// </summary>
		/// <value>UIWidget окна.</value>
		public UIWidget	widget
		{
			get
			{
				if(m_pWidget == null)
					m_pWidget = GetComponent<UIWidget>();
				return m_pWidget;
			}
		}
	}
}
