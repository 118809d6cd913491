using UnityEngine;

namespace alrato
{
	/// <summary>
	/// Базовый класс верхней панели диалогового окна.
	/// Требуется обязательно указывать String туда, куда переключаться при нажатии на кнопку
	/// </summary>
	public abstract class UIIPTopPanel : UIEntityWindow
	{
		/// <summary>
		/// Key under which UIInteractionPanel registers the panel. It must be unique among the
		/// panels.
		/// </summary>
		public abstract string panelName {get;}
	}
}
