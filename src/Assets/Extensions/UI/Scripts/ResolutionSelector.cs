/*
 * Lets the player pick a screen resolution from a popup list and toggle fullscreen, writing each
 * choice to PreferencesLayer at once. Each change starts the OpenSaveChangesWindow coroutine,
 * which shows a confirmation popup with a 15-second countdown; the popup's Close event calls
 * CloseSaveChangesWindow, which either keeps the new value or restores the previous one.
 * m_pPreviousResolution holds the last kept resolution, and m_pFullscreenChanged marks that the
 * pending confirmation is for fullscreen rather than resolution. The list's change handler is
 * attached only after FillList, so the initial selection does not ask for confirmation.
 */
using UnityEngine;
using SA.Shared;

namespace alrato
{
    public class ResolutionSelector : MonoBehaviour
    {
        [SerializeField]
        public UIPopupList m_pDropDown;
        [SerializeField]
        public UIToggle m_pFullscreenCheckbox;
        [SerializeField]
        private PopupWindow m_pConfirmPrefab;
        [SerializeField]
        public Transform m_pPopupReparent;

        /// <summary>
        /// Last resolution the player kept; OnChange compares the list value against it, and a
        /// declined confirmation writes it back.
        /// </summary>
        private Resolution m_pPreviousResolution;
        /// <summary>
        /// Set while a fullscreen change awaits confirmation; it tells CloseSaveChangesWindow which
        /// setting to keep or revert, and stops further toggles from opening another window.
        /// </summary>
        private bool m_pFullscreenChanged;
        /// <summary>
        /// Keeps the countdown loop in OpenSaveChangesWindow running; cleared when the window
        /// closes.
        /// </summary>
        private bool m_pSaveChangesWindowOpen;

        private void Awake()
        {
            // Falls back to a UIPopupList on the same GameObject; without one the component logs a
            // warning and removes itself.
            if (m_pDropDown == null)
            {
                m_pDropDown = transform.GetComponent<UIPopupList>();
            }
            if (m_pDropDown == null)
            {
                Debug.LogWarning("\"ResolutionSelector\" component of \"" + transform.GetFullName() + "\" GameObject never used (UIPopupList component not found)");
                Destroy(this);
                return;
            }
            if (m_pPopupReparent == null)
            {
                // Defaults the popup parent to the child named Overlay of the nearest UIRoot above
                // this object.
                m_pPopupReparent = transform.FindInParents<UIRoot>().transform.FindChild("Overlay");
            }


            if (m_pFullscreenCheckbox != null)
            {
                // The toggle is set from the preference before the handler is added, and
                // OnChangeFullscreen also ignores values equal to the preference, so this opens no
                // confirmation.
                m_pFullscreenCheckbox.value = PreferencesLayer.fullscreen;
                m_pFullscreenCheckbox.onChange.Add(new EventDelegate(OnChangeFullscreen));
                var onEnable = m_pFullscreenCheckbox.GetComponent<UIOptionsOnEnableValue>();
                if (onEnable != null)
                {
                    onEnable.callbackBool += () => { return PreferencesLayer.fullscreen; };
                }
            }
            else
            {
                Debug.LogError("Fullscreen checkbox is not assigned in inspector for " + transform.GetFullName());
            }

            FillList();
            if (m_pDropDown != null) 
            {
                m_pDropDown.onChange.Add(new EventDelegate(OnChange));
            }
        }

        public void FillList()
        {
            // Modes under 800x600 are skipped and counted in index, so i - index is the position
            // of the item just added. Example: modes 640x480, 800x600, 1024x768 with 1024x768
            // saved: i=0 is skipped (index=1), and at i=2 items[1] is 1024x768, which becomes the
            // selection and the previous resolution. If the saved mode is not listed, neither is
            // changed.
            Resolution res = PreferencesLayer.resolution;
            m_pDropDown.items.Clear();
            int index = 0;

            for (var i = 0; i < Screen.resolutions.Length; i++)
            {
                if (Screen.resolutions[i].width < 800 || Screen.resolutions[i].height < 600)
                {
                    index++;
                    continue;
                }
                m_pDropDown.items.Add(Screen.resolutions[i].width + "x" + Screen.resolutions[i].height);
                if (res.width == Screen.resolutions[i].width && res.height == Screen.resolutions[i].height)
                {
                    m_pPreviousResolution = Screen.resolutions[i];
                    m_pDropDown.value = m_pDropDown.items[i - index];
                }
            }
        }

        void OnChange()
        {
            // Splits the WxH text on 'x' into width and height; a part that does not parse logs an
            // error and changes nothing.
            var values = m_pDropDown.value.Split(new [] {'x'});
            Resolution r = new Resolution();
            int width;
            int height;
            if (!int.TryParse(values[0], out width) || !int.TryParse(values[1], out height))
            {
                Debug.LogError("Can't parse resolution values");
                return;
            }
            // Choosing the already kept resolution does nothing, so no window opens for it.
            if (m_pPreviousResolution.width != width || m_pPreviousResolution.height != height)
            {
                r.width = width;
                r.height = height;
                PreferencesLayer.resolution = r;
                // The coroutine is started only while this component is enabled.
                if (enabled) StartCoroutine("OpenSaveChangesWindow");
            }
        }

        void OnChangeFullscreen()
        {
            if (m_pFullscreenCheckbox == null || m_pFullscreenCheckbox.value == PreferencesLayer.fullscreen)
                return;

            PreferencesLayer.fullscreen = m_pFullscreenCheckbox.value;
            // A second toggle while a fullscreen confirmation is pending only updates the
            // preference and opens no second window.
            if (!m_pFullscreenChanged)
            {
                m_pFullscreenChanged = true;
                if (enabled) StartCoroutine("OpenSaveChangesWindow");
            }
        }

        System.Collections.IEnumerator OpenSaveChangesWindow()
        {
            if (m_pDropDown == null || m_pConfirmPrefab == null) yield break;

            PopupWindow pw = PopupWindow.CreatePopupWindow(m_pConfirmPrefab.gameObject, m_pPopupReparent);
            pw.Close += CloseSaveChangesWindow;
            // Each frame the text shows the seconds left rounded up (14.2 shows 15) and the timer
            // drops by CoreManager.realDeltaTime; once it passes zero pw.OnClose() is called, and
            // the loop ends when CloseSaveChangesWindow clears m_pSaveChangesWindowOpen.
            var timer = 15f;
            var text = "Do you want to keep this resolution?\n";
            m_pSaveChangesWindowOpen = true;
            while (m_pSaveChangesWindowOpen)
            {
                pw.text = text + Mathf.CeilToInt(timer);
                timer -= CoreManager.realDeltaTime;
                yield return null;
                if (timer < 0) pw.OnClose();
            }
        }

        void CloseSaveChangesWindow(PopupWindow source, bool save)
        {
            if (save)
            {
                // Keeping a fullscreen change only clears the flag; keeping a resolution makes it
                // the new previous resolution.
                if (m_pFullscreenChanged) m_pFullscreenChanged = false;
                else m_pPreviousResolution = PreferencesLayer.resolution;
            } else {
                if (m_pFullscreenChanged)
                {
                    // The flag is cleared only after the toggle is flipped, so if the toggle's
                    // change handler calls OnChangeFullscreen, it writes the old value back to the
                    // preference without starting another window.
                    m_pFullscreenCheckbox.value = !m_pFullscreenCheckbox.value;
                    m_pFullscreenChanged = false;
                }
                else
                {
                    // Writing the old value into the list runs OnChange, which finds it equal to
                    // m_pPreviousResolution and stops there.
                    PreferencesLayer.resolution = m_pPreviousResolution;
                    m_pDropDown.value = m_pPreviousResolution.width + "x" + m_pPreviousResolution.height;
                }
            }
            m_pSaveChangesWindowOpen = false;
        }
    }
}
