// Stand-in for SA.Shared's PopupWindow (Stan's Assets shared code, the only type of it the game uses): a modal question
// made from an NGUI prefab with a text label and two buttons. The "save" button closes it with save = true, the other one
// (or OnClose from code) with save = false; Close is raised once and the window is removed.
using UnityEngine;

namespace SA.Shared
{
	public class PopupWindow : MonoBehaviour
	{
		public delegate void CloseHandler(PopupWindow source, bool save);

		public event CloseHandler Close;

		[SerializeField] private UILabel m_text;
		[SerializeField] private UIButton m_saveButton;
		[SerializeField] private UIButton m_closeButton;

		private bool m_closed;

		public string text
		{
			get { return m_text != null ? m_text.text : string.Empty; }
			set { if (m_text != null) m_text.text = value; }
		}

		// A copy of the prefab under the parent, named like the prefab.
		public static PopupWindow CreatePopupWindow(GameObject prefab, Transform parent)
		{
			GameObject go = NGUITools.AddChild(parent != null ? parent.gameObject : null, prefab);
			go.name = prefab.name;
			NGUITools.SetActive(go, true);
			return go.GetComponent<PopupWindow>();
		}

		private void Awake()
		{
			if (m_saveButton != null) m_saveButton.onClick.Add(new EventDelegate(OnSave));
			if (m_closeButton != null) m_closeButton.onClick.Add(new EventDelegate(OnClose));
		}

		public void OnSave()
		{
			Finish(true);
		}

		public void OnClose()
		{
			Finish(false);
		}

		private void Finish(bool save)
		{
			if (m_closed) return;
			m_closed = true;
			if (Close != null) Close(this, save);
			gameObject.SetActive(false);
			Destroy(gameObject);
		}
	}
}
