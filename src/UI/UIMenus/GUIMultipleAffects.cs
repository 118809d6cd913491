/*
 * Applies a batch of NGUI widget changes when clicked or when AffectThings is called. It activates
 * one list of widgets and deactivates another, and can also set color, alpha, and the enabled
 * state of UIButton and collider on them. Each kind of effect runs only if its flag is set, in the
 * order open/close, button, color, opacity. Color, opacity and button effects read either the
 * shared activation/deactivation lists or their own dedicated pairs, as m_useCommonList chooses.
 * Null arrays and null entries are skipped everywhere.
 */
using UnityEngine;

namespace alrato {
	[System.Serializable]
	public class GUIMultipleAffects : MonoBehaviour {

		public bool m_color = false;
		public bool m_opacity = false;
		public bool m_button = false;

		/// <summary>
		/// When false, clicks do nothing, but AffectThings can still be called directly.
		/// </summary>
		public bool m_reactOnClick = true;

		/// <summary>
		/// True makes the color, opacity and button effects use m_activationList and
		/// m_deactivationList instead of their dedicated lists.
		/// </summary>
		public bool m_useCommonList = true;
		/// <summary>
		/// Passed as the third argument of NGUITools.SetActive when opening; closing uses that
		/// call's default.
		/// </summary>
		public bool m_openCompatibilityMode = true;

		public bool m_openClose = true;

		public UIWidget[] m_activationList = new UIWidget[0];
		public UIWidget[] m_deactivationList = new UIWidget[0];

		public UIWidget[] m_colorActivationList = new UIWidget[0];
		public UIWidget[] m_colorDeactivationList = new UIWidget[0];
		public UIWidget[] m_opacityActivationList = new UIWidget[0];
		public UIWidget[] m_opacityDeactivationList = new UIWidget[0];
		public UIWidget[] m_buttonActivationList = new UIWidget[0];
		public UIWidget[] m_buttonDeactivationList = new UIWidget[0];

		public Color m_activationColor = Color.white;
		public Color m_deactivationColor = Color.white;

		[Range(0f, 1f)]
		public float m_activationOpacity = 1f;
		[Range(0f, 1f)]
		public float m_deactivationOpacity = 1f;


		private void OnClick() {
			if(m_reactOnClick) AffectThings();
		}

		public void AffectThings() {
			if(m_openClose) ApplyOpenClose();
			if(m_button) ApplyCollider();
			if(m_color) ApplyColor();
			if(m_opacity) ApplyOpacity();
		}


		public void ApplyOpenClose() {
			// Opening runs before closing, so a widget listed in both arrays ends up inactive.
			MultipleOpen();
			MultipleClose();
		}

		public void MultipleOpen() {
			if(m_activationList == null) return;
			for(int i = 0; i < m_activationList.Length; i++) {
				if(m_activationList[i] == null) continue;
				// Only widgets whose own active flag is off are switched on. A widget hidden only
				// through an inactive parent has activeSelf true and is left as it is.
				if(!m_activationList[i].gameObject.activeSelf) {
					NGUITools.SetActive(m_activationList[i].gameObject, true, m_openCompatibilityMode);
				}
			}
		}

		public void MultipleClose() {
			if(m_deactivationList == null) return;
			for(int i = 0; i < m_deactivationList.Length; i++) {
				if(m_deactivationList[i] == null) continue;
				if(m_deactivationList[i].gameObject.activeSelf) {
					NGUITools.SetActive(m_deactivationList[i].gameObject, false);
				}
			}
		}


		public void ApplyOpacity() {
			ApplyOpacityActivation();
			ApplyOpacityDeactivation();
		}

		public void ApplyOpacityActivation() {
			ChangeOpacity(m_useCommonList ? m_activationList : m_opacityActivationList, m_activationOpacity);
		}

		public void ApplyOpacityDeactivation() {
			ChangeOpacity(m_useCommonList ? m_deactivationList : m_opacityDeactivationList, m_deactivationOpacity);
		}


		public void ApplyColor() {
			ApplyColorActivation();
			ApplyColorDeactivation();
		}

		public void ApplyColorActivation() {
			ChangeColor(m_useCommonList ? m_activationList : m_colorActivationList, m_activationColor);
		}

		public void ApplyColorDeactivation() {
			ChangeColor(m_useCommonList ? m_deactivationList : m_colorDeactivationList, m_deactivationColor);
		}


		public void ApplyCollider() {
			ApplyColliderActivation();
			ApplyColliderDeactivation();
		}

		public void ApplyColliderActivation() {
			ChangeButtonState(m_useCommonList ? m_activationList : m_buttonActivationList, true);
		}

		public void ApplyColliderDeactivation() {
			ChangeButtonState(m_useCommonList ? m_deactivationList : m_buttonDeactivationList, false);
		}


		private void ChangeOpacity(UIWidget[] list, float opacity) {
			if(list == null) return;
			for(int i = 0; i < list.Length; i++) {
				if(list[i] != null) list[i].alpha = opacity;
			}
		}

		private void ChangeColor(UIWidget[] list, Color color) {
			if(list == null) return;
			for(int i = 0; i < list.Length; i++) {
				if(list[i] != null) list[i].color = color;
			}
		}

		/// <summary>
		/// setOn true enables the UIButton and collider on each widget, false disables them. For
		/// example, with m_useCommonList true, widgets in m_activationList get both enabled and
		/// those in m_deactivationList get both disabled.
		/// </summary>
		private void ChangeButtonState(UIWidget[] list, bool setOn) {
			if(list == null) return;
			for(int i = 0; i < list.Length; i++) {
				if(list[i] == null) continue;
				UIButton btn = list[i].GetComponent<UIButton>();
				if(btn != null && btn.enabled != setOn) {
					btn.enabled = setOn;
				}
				// Each component is written only when its enabled state differs from setOn.
				if(list[i].collider != null && list[i].collider.enabled != setOn)
					list[i].collider.enabled = setOn;
			}
		}

	}

}
