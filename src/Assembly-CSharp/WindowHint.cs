/*
 * Hint window that builds its content from text with embedded image tags. ShowHint(id) looks up
 * the text and an "_NAME" caption, then calls ShowHint(caption, text). That method clears the
 * container and splits the tag-free text at each image index. It stacks labels and textures
 * downward, using yCursor as the running height. Finally it sizes the container to the stack and
 * resets the scroll view.
 */
using UnityEngine;
using System.Collections.Generic;

namespace alrato
{
	/// <summary>
	/// Represents hint window. 
	/// </summary>
	public class WindowHint : UIWindow
	{
		/// <summary>
		/// Set hint with hintID >= "HINT" strings.
		/// </summary>
		/// <param name="hintID">Hint ID.</param>
		public bool ShowHint(string hintID)
		{
			if (string.IsNullOrEmpty(hintID)) return false;

			string hintText = InfoManager.GetHint(hintID);
			
			if (string.IsNullOrEmpty(hintText)) return false;

			// A missing caption makes the two-argument overload return false.
			return ShowHint(InfoManager.GetHint(hintID + "_NAME"), hintText);
		}

		/// <summary>
		/// Set hint that contains custom caption and custom text.
		/// </summary>
		/// <param name="caption">Window caption.</param>
		/// <param name="hintText">Hint content.</param>
		public bool ShowHint(string caption, string hintText)
		{
			if (string.IsNullOrEmpty(caption) || m_pContainer == null || m_pScrollView == null || m_pPrefabText == null || m_pPrefabImage == null || m_pContainer == null) return false;
			
			if (!isOpened) Open();

			List<Pair<string, int>> l = new List<Pair<string, int>>();
			
			if (m_pLabelCaption != null)
			{
				// The image list from the caption is overwritten when the hint text is parsed
				// below.
				caption = StringTools.ReplaceTags(caption, out l);
				m_pLabelCaption.text = "\"" + caption + "\"";
			}
			
			UITools.DestroyAllChilds(m_pContainer.transform);
			// Layout restarts at the top because all previous children were just destroyed.
			yCursor = 0;
			
			hintText = StringTools.ReplaceTags(hintText, out l);
			int cursor = 0;
			
			// Each pair holds an image path and an index into hintText. For example, "AB" with an
			// image at 1 yields paragraph "A", the image, then paragraph "B".
			for (int i = 0; i < l.Count; ++i)
			{
				Pair<string, int> data = l[i];
				
				if (data.second > cursor)
					AddParagraph(hintText.Substring(cursor, data.second - cursor));
				
				AddImage(data.first);
				
				cursor = data.second;
			}
			
			if (cursor < hintText.Length) AddParagraph(hintText.Substring(cursor));
			
			m_pContainer.height = yCursor;
			// The collider is on only when the stacked content is taller than the scroll panel.
			m_pContainer.collider.enabled = (m_pContainer.height > m_pScrollView.panel.height);
			m_pScrollView.ResetPosition();
			
			return true;
		}
		
		protected override void Awake()
		{
			if (m_pPrefabText == null) Debug.LogError("\"Text\" Prefab is not set in inspector!\n" + Tools.GetFullName(transform));
			if (m_pPrefabImage == null) Debug.LogError("\"Image\" Prefab is not set in inspector!\n" + Tools.GetFullName(transform));
			if (m_pLabelHint == null) Debug.LogError("\"HINT\" Label is not set in inspector!\n" + Tools.GetFullName(transform));
			if (m_pLabelCaption == null) Debug.LogError("\"Caption\" Label is not set in inspector!\n" + Tools.GetFullName(transform));
			if (m_pScrollView == null) Debug.LogError("ScrollView is not set in inspector!\n" + Tools.GetFullName(transform));
			if (m_pContainer == null) Debug.LogError("\"Container\" Widget is not set in inspector!\n" + Tools.GetFullName(transform));
			
			base.Awake();
		}

		public override void UpdateLang()
		{
			if (m_pLabelHint != null) m_pLabelHint.text = Tr.T("HINT");
		}

		private void AddParagraph(string text)
		{
			if (string.IsNullOrEmpty(text)) return;
			
			GameObject newChild = NGUITools.AddChild(m_pContainer.gameObject, m_pPrefabText.gameObject);
			UILabel newLabel;
			
			if (newChild == null || (newLabel = newChild.GetComponent<UILabel>()) == null) return;
			
			// Padding goes only between items. With a label of height 50 and padding 20, the next
			// item sits at y -70.
			if (yCursor != 0) yCursor += m_pPadding;
			
			newLabel.name = yCursor + "_label";
			newLabel.text = text;
			// Negative y places each item below the previous one.
			newLabel.transform.localPosition = new Vector3(0, -yCursor, 0);
			
			yCursor += newLabel.height;
		}
		
		private void AddImage(string tPath)
		{
			if (string.IsNullOrEmpty(tPath)) return;
			
			Texture t = Resources.Load(tPath) as Texture;

			// A texture that fails to load is skipped, and the layout is left unchanged.
			if (t == null) return;

			GameObject newChild = NGUITools.AddChild(m_pContainer.gameObject, m_pPrefabImage.gameObject);
			UITexture newTexture;
			
			if (newChild == null || (newTexture = newChild.GetComponent<UITexture>()) == null) return;
			
			if (yCursor != 0) yCursor += m_pPadding;

			newTexture.name = yCursor + "_texture";
			
			// The widget takes the texture's own pixel size.
			newTexture.width = t.width;
			newTexture.height = t.height;
			
			newTexture.mainTexture = t;
			newTexture.transform.localPosition = new Vector3(0, -yCursor, 0);
			
			yCursor += newTexture.height;
		}

		[SerializeField] private UILabel m_pPrefabText;
		[SerializeField] private UITexture m_pPrefabImage;
		[SerializeField] private UILabel m_pLabelHint;
		[SerializeField] private UILabel m_pLabelCaption;
		[SerializeField] private UIScrollView m_pScrollView;
		[SerializeField] private UIWidget m_pContainer;

		[SerializeField] private int m_pPadding = 20;

		private int yCursor = 0;
	}
}
