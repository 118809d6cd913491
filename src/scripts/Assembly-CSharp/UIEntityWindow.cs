using UnityEngine;

namespace alrato
{
	/// <summary>
	/// Некоторые окна пользовательского интерфейса работают с Entity.
	/// (Например, окно обмена лдутом). Такие окна наследуются от базового класса UIEntityWindow
	/// </summary>
	public class UIEntityWindow : UIWindow
	{
		/// <summary>
		/// Ссылка на Entity, с которой работает окно
		/// </summary>
		protected Entity	m_pSlotsEntity;

		/// <summary>
		/// Открывает окно, задавая вопрос - с каким Entity предстоит работать.
		/// </summary>
		/// <param name="e">Entity для работы с окном.</param>
		public virtual void Open(Entity e)
		{
			// The window is opened before the entity is set, because the setter refreshes the
			// slots and that should happen on a window that is already shown.
			base.Open();
			slotsEntity = e;
		}

		/// <summary>
		/// Закрывает окно, убирая из него Entity.
		/// </summary>
		public override void Close()
		{
			// The entity is cleared while the window is still open, so UpdateSlotsInfo empties the
			// slots before the window is hidden.
			slotsEntity = null;
			base.Close();
		}

		/// <summary>
		/// Ссылка на Entity, с которой работает окно
		/// </summary>
		/// <value>Entity окна.</value>
		public Entity slotsEntity
		{
			get{return m_pSlotsEntity;}
			protected set
			{
				// Assigning the same entity again does nothing, not even a refresh. The old link
				// is dropped before the new one is made.
				if(m_pSlotsEntity != value)
				{
					if(m_pSlotsEntity != null)
						Tools.DestroyLink(this, m_pSlotsEntity);

					m_pSlotsEntity = value;

					if(m_pSlotsEntity != null)
						Tools.CreateLink(m_pSlotsEntity, this);

					UpdateSlotsInfo();
				}
			}
		}
	}
}
