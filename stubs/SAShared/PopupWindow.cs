// Stand-in for SA.Shared's PopupWindow (the confirmation popup ResolutionSelector opens): instantiated from a prefab under a
// parent; it keeps its text (also shown on a label component set in the prefab, through its `text` member) and raises
// Close(source, save) when confirmed (OnSave/OnConfirm) or dismissed (OnClose), then destroys itself.
using System.Reflection;
using UnityEngine;

namespace SA.Shared
{
	public class PopupWindow : MonoBehaviour
	{
		public delegate void CloseHandler(PopupWindow source, bool save);

		public event CloseHandler Close;

		[SerializeField] private Component m_label;		// any component with a string `text` member (e.g. a UILabel)

		private string m_text = "";
		private bool m_closed;

		public string text
		{
			get { return m_text; }
			set
			{
				m_text = value ?? "";
				if (m_label == null) return;
				PropertyInfo p = m_label.GetType().GetProperty("text", BindingFlags.Public | BindingFlags.Instance);
				if (p != null && p.CanWrite && p.PropertyType == typeof(string)) { p.SetValue(m_label, m_text); return; }
				FieldInfo f = m_label.GetType().GetField("text", BindingFlags.Public | BindingFlags.Instance);
				if (f != null && f.FieldType == typeof(string)) f.SetValue(m_label, m_text);
			}
		}

		public bool isClosed { get { return m_closed; } }

		public static PopupWindow CreatePopupWindow(GameObject prefab, Transform parent)
		{
			if (prefab == null) return null;
			GameObject go = (GameObject)Object.Instantiate(prefab);
			if (parent != null)
			{
				go.transform.parent = parent;
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.identity;
				go.transform.localScale = Vector3.one;
				go.layer = parent.gameObject.layer;
			}
			go.SetActive(true);
			PopupWindow w = go.GetComponent<PopupWindow>();
			if (w == null) w = go.AddComponent<PopupWindow>();
			return w;
		}

		public void OnSave() { Finish(true); }

		public void OnConfirm() { Finish(true); }

		public void OnClose() { Finish(false); }

		private void Finish(bool save)
		{
			if (m_closed) return;
			m_closed = true;
			if (Close != null) Close(this, save);
			Destroy(gameObject);
		}
	}
}
