/*
 * Drives the scene's NGUI interface from a single component instance: it sets up the HUD, the
 * widget pool, the main menu and the side panels, then reacts to player signals and per-frame
 * input. Start indexes the HUD widgets by game-object name into a dictionary and then hides the
 * whole UI root. When a Player is linked, RegisterPlayer connects its signals to handlers that
 * look up widgets by name and update them, and OnPlayerUpdate re-activates the root and resyncs
 * everything. A counter of open fullscreen windows sets the shared UI state through the static
 * state setter. That setter pauses or resumes the game, shows or hides the HUD, and toggles window
 * detection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace alrato
{

/// <summary>
/// Keeps the single live instance in s_instance. Static members read the UI state through it and
/// fall back to defaults when no instance exists. m_pState is changed only through the static state
/// setter, which the fullscreenWinCount setter drives.
/// </summary>
[AddComponentMenu("Example Games/Managers/Scene UI Manager")]
public class SceneUIManager : Manager
{
    // instance
    private static SceneUIManager s_instance = null;

    // components
    [SerializeField]
    private UIRoot m_pUIRoot = null;
    /// <summary>
    /// Start replaces whatever the inspector holds with the camera that NGUITools finds for the UI
    /// layer.
    /// </summary>
    [SerializeField]
    private Camera m_pCamera = null;
    [SerializeField]
    private UIWidget m_pHUDRoot = null;
    /// <summary>
    /// InitPool indexes the direct children of this widget by name, and GetWidgetFromPool returns
    /// them.
    /// </summary>
    [SerializeField]
    private UIWidget m_pPoolRoot = null;
    /// <summary>
    /// Opening is counted in OpenLuch only when Open succeeds. Closing is counted through the
    /// OnClose event that Start subscribes to, not in CloseLuch.
    /// </summary>
    [SerializeField]
    private UILUCH m_pLUCH = null;
    [SerializeField]
    private UIInteractionPanel m_pInteractionPanel = null;
    /// <summary>
    /// Start makes this texture square at DRAG_ICON_SIZE. ShowDragIcon, HideDragIcon and
    /// UpdateDragIcon act on it without null checks, so it must be assigned.
    /// </summary>
    [SerializeField]
    private UITexture m_pDragIcon = null;
    [SerializeField]
    private ContextMenu m_pContextMenu = null;
    [SerializeField]
    private AmountSelector m_pAmountSelector = null;
    [SerializeField]
    private UIMessenger m_pMessenger = null;
    /// <summary>
    /// Start turns detection off, and the state setter turns it on for every state except InGame.
    /// </summary>
    [SerializeField]
    private WindowDetector m_pWindowDetector = null;
    [SerializeField]
    private GameObject m_pMainMenuPrefab = null;
    /// <summary>
    /// The open and close callbacks of this window move the fullscreen counter like any fullscreen
    /// window. isInFullscreenMenu ignores the case where this window is the only one counted.
    /// </summary>
    [SerializeField]
    private WindowHint m_pHintWindow = null;

    // helpful scripts
    private MainMenuManager m_pMainMenu = null;

    // players and links
    private Player m_pPlayer = null;
    /// <summary>
    /// Set from the player's use target in OnPlayerChangeUseTarget and exposed through the static
    /// useTarget and useTargetEntity.
    /// </summary>
    private BaseEntity m_pUseTarget = null;

    // state
    private UIState m_pState = UIState.InGame;
    /// <summary>
    /// Counts the open LUCH, main menu and hint windows. The setter maps zero to InGame (or
    /// PopupWindow) and any positive count to FullScreenMenu.
    /// </summary>
    private int m_pFullscreenWinCount = 0; // the ammount of fullscreen menus opened
    /// <summary>
    /// Makes SetHudVisibility do nothing on repeated calls with the same value. While false, Update
    /// reads no input and refreshes nothing.
    /// </summary>
    private bool m_pIsVisible = true;

    // HUD
    private Dictionary<string, UIWidget> m_pHUD = new Dictionary<string, UIWidget>();
    /// <summary>
    /// The widget named "WeaponReloadProgress", used as a strip of nine horizontal frames by
    /// WeaponReloading.
    /// </summary>
    private UITexture m_pReloadingTexture = null;
    private UIProgressBar m_pActionProgressBar = null;
    /// <summary>
    /// Set while ActionProgress runs, so a second start of that coroutine exits at once.
    /// </summary>
    private bool m_pIsInActionProgress = false;

    // UI Pool
    private Dictionary<string, GameObject> m_pWidgetPool = new Dictionary<string, GameObject>();
    /// <summary>
    /// GetAtlas searches this list by atlas name.
    /// </summary>
    [SerializeField]
    private List<UIAtlas> m_pAtlasPool = new List<UIAtlas> ();
    // info cache
    private InventoryItem[] m_pHudInfoCache = new InventoryItem[2];

    // Unity runtime methods
    protected override void Awake()
    {
        // Only the first instance registers itself. A later one logs its full path, destroys only
        // this component (not its game object) and returns before base.Awake runs.
        if (s_instance == null)
        {
            s_instance = this;
        }
        else
        {
            Debug.LogError("There must be only one SceneUIManager!!! This copy on gameObject:\n" + Tools.GetFullName(transform) + "\nwill be destroyed!");
            Destroy(this);
            return;
        }

        base.Awake();
    }

    protected override void Start()
    {
        // Start order matters: InitPool runs before InitHUD, and InitHUD ends by deactivating the
        // UI root. The root stays hidden until OnPlayerUpdate activates it again after a player
        // links.
        base.Start();

        // add the UI handler, if it's not exists
        if (GetComponent<SceneUIHandler>() == null)
        {
            // SceneUIHandler.instance is used later by the hint and use-target code, so the
            // handler is added to this object when missing.
            gameObject.AddComponent<SceneUIHandler>();
        }

        // check the UI root
        if (m_pUIRoot == null)
        {
            Debug.LogError("UIRoot component is not set in SceneUIManager's inspector! UI will not work!");
        }

        // find the UI camera
        m_pCamera = NGUITools.FindCameraForLayer(Consts.L_UI);
        // Only logs when no camera is found; the rest of Start continues regardless.
        if (m_pCamera == null)
        {
            Debug.LogError(
                "UI Camera is not set in SceneUIManager's inspector! Some UI functions will not work!"
            );
        }

        InitPool();
        InitHUD();

        // initializing UILUCH
        if (m_pLUCH == null)
        {
            Debug.LogError("LUCH is not set in editor for " + Tools.GetFullName(transform));
        }
        else
        {
            // Subscribing to OnClose here means every LUCH close, however it happens, lowers the
            // fullscreen counter.
            m_pLUCH.Init();
            m_pLUCH.OnClose += OnCloseModal;
        }

        // check the main menu prefab
        if (m_pMainMenuPrefab == null)
        {
            Debug.LogError(
                "MainMenuPrefab is not set in SceneUIManager's inspector! Some UI functions"
                + " will not work!"
            );
        }
        else
        {
            // The menu is created as a child and kept inactive until ShowMainMenu. If the prefab
            // has no MainMenuManager, the object is destroyed and m_pMainMenu stays null, so every
            // menu method returns early.
            var menuObj = UITools.AddChild(gameObject, m_pMainMenuPrefab, false);
            m_pMainMenu = menuObj.GetComponent<MainMenuManager>();
            if (m_pMainMenu == null)
            {
                Debug.LogError(
                    "MainMenuManager component is not found on MainMenuPrefab! Some UI functions"
                    + " will not work!"
                );
                Destroy(menuObj);
            }
            else
            {
                menuObj.name = "_MainMenu";
                NGUITools.SetActive(menuObj, false);
            }
        }

        // initializing drag icon
        if (m_pDragIcon == null)
        {
            Debug.LogError("Drag Icon is not set in editor for " + Tools.GetFullName(transform));
        }
        else
        {
            m_pDragIcon.width = SceneUIConsts.DRAG_ICON_SIZE;
            m_pDragIcon.height = SceneUIConsts.DRAG_ICON_SIZE;
        }

        // initializing context menu
        if (m_pContextMenu == null)
        {
            Debug.LogError("Context menu is not set in editor for " + Tools.GetFullName(transform));
        }

        // initializing amount selector
        if (m_pAmountSelector == null)
        {
            Debug.LogError("Amount selector is not set in editor for " + Tools.GetFullName(transform));
        }
        else if (!m_pAmountSelector.gameObject.activeSelf)
        {
            // The amount selector is switched on at start if it was inactive in the scene.
            NGUITools.SetActive(m_pAmountSelector.gameObject, true);
        }

        // initializing side interaction panel
        if (m_pInteractionPanel == null)
        {
            Debug.LogError("Interaction panel is not set in editor for " + Tools.GetFullName(transform));
        }
        else
        {
            // The panel's parent is activated first. The panel itself is activated only while
            // UIInteractionPanel.instance is still null, because OpenInteractionPanel and
            // CloseInteractionPanel reach the panel only through that static instance.
            if (!m_pInteractionPanel.transform.parent.gameObject.activeSelf)
            {
                NGUITools.SetActive(m_pInteractionPanel.transform.parent.gameObject, true);
            }
            if (UIInteractionPanel.instance == null)
            {
                NGUITools.SetActive(m_pInteractionPanel.gameObject, true);
            }
        }

        // initializing messenger
        if (m_pMessenger == null)
        {
            Debug.LogError("Message panel is not set in editor for " + Tools.GetFullName(transform));
        }
        else if (!m_pMessenger.awakened && !m_pMessenger.gameObject.activeSelf)
        {
            // The messenger is activated only when it has neither awakened nor been active; the
            // static ShowMessage goes through m_pMessenger.
            NGUITools.SetActive(m_pMessenger.gameObject, true);
        }

        if (m_pWindowDetector != null)
        {
            if (!m_pWindowDetector.gameObject.activeSelf)
            {
                NGUITools.SetActive(m_pWindowDetector.gameObject, true);
            }
            // Detection starts off and stays off until the state leaves InGame.
            m_pWindowDetector.detectionOn = false;
        }

        if (m_pHintWindow == null)
        {
            Debug.LogError("\"Hint\" Window is not set in editor for " + Tools.GetFullName(transform));
        }
        else
        {
            // The hint window is counted as a fullscreen window through these callbacks, so
            // opening it sets the state to FullScreenMenu.
            m_pHintWindow.OpenCallback += OnOpenModal;
            m_pHintWindow.CloseCallback += OnCloseModal;
        }

        // OnCreateLink handles a SceneManager link by connecting its resting-canceled signal.
        Tools.CreateLink(SceneManager.instance, this);
    }

    private void Update()
    {
        // No input or HUD polling happens without a linked, living player, or while the HUD is
        // hidden.
        if (player == null || player.isDead || !m_pIsVisible)
        {
            return;
        }

        if (Control.uiLuch)
        {
            OnLUCHButton();
        }
        if (Control.uiOpenMenu)
        {
            OnMenuButton();
        }

        // Temperature and health are polled every frame rather than signalled. The polling is
        // skipped in FullScreenMenu, where the state setter has deactivated the HUD root.
        if (m_pState != UIState.FullScreenMenu)
        {
            UpdateTemperatureMultiplier();
            UpdateHealth();
        }
    }

    private void OnDisable()
    {
        // Stops the vehicle, reload, action-progress and drag-icon coroutines that this component
        // started by name.
        StopAllCoroutines();
    }

    protected override void OnDestroy()
    {
        // The static reference is cleared only when it is this object, so destroying a rejected
        // duplicate leaves the registered instance in place.
        if (s_instance == this)
        {
            s_instance = null;
        }

        base.OnDestroy();
    }

    public override void Prepare()
    {
        base.Prepare();
        // Prepare shows the HUD and Reset hides it; both go through SetHudVisibility, so repeated
        // calls do nothing.
        SetHudVisibility(true);
    }

    public override void Reset()
    {
        base.Reset();
        SetHudVisibility(false);
    }

    // Headup Display 
    private void UpdateTemperatureMultiplier()
    {
        if (!m_pHUD.ContainsKey("TemperatureMultiplierIcon"))
        {
            return;
        }

        // The icon colour comes from Tools.TemperatureColor on the player's temperature
        // multiplier. Update only calls this with a player linked.
        m_pHUD["TemperatureMultiplierIcon"].color = Tools.TemperatureColor(m_pPlayer.temperatureMultiplier);
    }

    private void UpdateHealth()
    {
        if (!m_pHUD.ContainsKey("HealthLabel"))
        {
            return;
        }

        // Health is rounded up before display, so 12.1 shows as "13". The label is assigned only
        // when the text differs, so it is not set again every frame.
        var label = m_pHUD["HealthLabel"] as UILabel;

        var newVal = Mathf.CeilToInt(m_pPlayer.health).ToString();

        if (label.text != newVal)
        {
            label.text = newVal;
        }
    }

    // Managing the UI Pool
    public GameObject GetWidgetFromPool (string wName)
    {
        // Returns null for a null, empty or unknown name instead of throwing.
        if (string.IsNullOrEmpty(wName) || !m_pWidgetPool.ContainsKey(wName))
        {
            return null;
        }

        return m_pWidgetPool[wName];
    }

    // Drag Icon
    public void ShowDragIcon(InventoryItem item)
    {
        // Activates the icon, applies the item's texture and starts a named fade-in coroutine from
        // transparent.
        if (!m_pDragIcon.gameObject.activeSelf)
        {
            NGUITools.SetActive(m_pDragIcon.gameObject, true);
        }

        UITools.SetItemTexture(m_pDragIcon, item);

        StartCoroutine("DragIconFadeIn");
    }

    public void HideDragIcon()
    {
        if (m_pDragIcon.gameObject.activeSelf)
        {
            NGUITools.SetActive(m_pDragIcon.gameObject, false);
        }
    }

    public void UpdateDragIcon()
    {
        // Moves the icon to the mouse only while it is visible; each call places it once.
        if (m_pDragIcon.gameObject.activeSelf)
        {
            UITools.SetAtMousePosition(m_pDragIcon);
        }
    }

    /// <summary>
    ///  Find all gameobjects in hierarchy, dedicated to be UI Widgets with HUD name
    ///  and store in a dictionary with the gameobjects' name keys
    /// </summary>
    private void InitHUD()
    {
        // Needs both the UI root and the HUD root. It activates the HUD root, rebuilds the name
        // index from scratch, then hides the reload texture and the action progress bar until
        // their coroutines need them. Last, it deactivates the whole UI root.
        if (m_pUIRoot == null)
        {
            Debug.LogError("UIRoot not found. HUD will not be initialized!");
            return;
        }

        if (m_pHUDRoot == null)
        {
            Debug.LogError("HUDRoot is not set in SceneUIManager's inspector! HUD will not be initialized!");
            return;
        }

        if (!m_pHUDRoot.gameObject.activeSelf)
        {
            NGUITools.SetActive(m_pHUDRoot.gameObject, true);
        }

        // A repeated call clears and rebuilds the index rather than merging into it.
        if (m_pHUD.Count != 0)
        {
            Debug.LogWarning("Hmmm... Why are you initialize HUD more than once?...");
            m_pHUD.Clear();
        }

        // going from root transform and search every child recursively
        InitHUD(m_pHUDRoot.transform);

        // find weapon Reloading Progress texture
        UIWidget widget = null;
        // The widget found under this name is cast to UITexture, which WeaponReloading animates by
        // changing its uvRect.
        if (m_pHUD.TryGetValue("WeaponReloadProgress", out widget))
        {
            m_pReloadingTexture = widget as UITexture;
            if (m_pReloadingTexture.gameObject.activeSelf)
            {
                NGUITools.SetActive(m_pReloadingTexture.gameObject, false);
            }
        }

        // Find action progress bar
        if (m_pHUD.TryGetValue("ActionProgressBar", out widget))
        {
            // The progress bar is a component on the named widget's object, not the widget itself.
            m_pActionProgressBar = widget.GetComponent<UIProgressBar>();

            if (m_pActionProgressBar != null && m_pActionProgressBar.gameObject.activeSelf)
            {
                NGUITools.SetActive(m_pActionProgressBar.gameObject, false);
            }
        }

        // Hidden until OnPlayerUpdate turns it back on once a player is linked.
        NGUITools.SetActive(m_pUIRoot.gameObject, false); // deactivate the UI Root
    }

    private void InitHUD(Transform t)
    {
        // A depth-first walk keyed by game-object name, where the first widget found keeps the
        // name. For HUDRoot/A/Icon and HUDRoot/B/Icon, A and A/Icon are added before B is visited,
        // so B/Icon only logs a warning. Objects without a UIWidget are not added, but their
        // children are still searched.
        for (var i = 0; i < t.childCount; i++)
        {
            var childTransform = t.GetChild(i);
            var widget = childTransform.GetComponent<UIWidget>();

            // add to HUD dictionary
            if (widget != null)
            {
                if (m_pHUD.ContainsKey(childTransform.name))
                {
                    Debug.LogWarning(
                        string.Format(
                            "HUD dictionary already contain name \"{0}\" corresponding" +
                            " to \"{1}\" gameObject.\nGenerated by\"{2}\""
                            , childTransform.name
                            , Tools.GetFullName(m_pHUD[childTransform.name].transform)
                            , Tools.GetFullName(childTransform)
                        )
                    );
                }
                else
                {
                    m_pHUD.Add(childTransform.name, widget);
                }
            }

            // if its not has any childrens - skip
            if (childTransform.childCount > 0)
            {
                InitHUD(childTransform);
            }
        }
    }

    /// <summary>
    /// This method initializes the widgets pool. It have to be called once in SceneUIManager.Start ONLY!
    /// </summary>
    private void InitPool()
    {
        // Only the direct children of the pool root are indexed, keyed by name. Dictionary.Add
        // throws on two children with the same name.
        if (m_pPoolRoot == null)
        {
            Debug.LogError("Pool gameObject is not set in SceneUIManager's inspector! Some UI features will not work!");
            return;
        }

        if (!m_pPoolRoot.gameObject.activeSelf)
        {
            NGUITools.SetActive(m_pPoolRoot.gameObject, true);
        }

        if (m_pWidgetPool.Count != 0)
        {
            Debug.LogWarning("Hmmm... Why are you initialize UI Pool more than once?...");
            m_pWidgetPool.Clear();
        }

        if (!m_pPoolRoot.gameObject.activeSelf)
        {
            NGUITools.SetActive(m_pPoolRoot.gameObject, true);
        }
        for (var i = 0; i < m_pPoolRoot.transform.childCount; i++)
        {
            var t = m_pPoolRoot.transform.GetChild(i);
            m_pWidgetPool.Add(t.name, t.gameObject);
        }
    }

    //
    // LUCH
    //
    private void OnLUCHButton()
    {
        // The LUCH key does nothing while the main menu is shown or the hint window is open.
        // Otherwise it toggles the LUCH, opening it with the "Inventory" panel on the left and
        // "Info" on the right.
        if (m_pMainMenu != null && m_pMainMenu.gameObject.activeSelf)
        {
            return;
        }

        if (m_pHintWindow != null && m_pHintWindow.isOpened)
        {
            return;
        }

        if (m_pLUCH.isOpened)
        {
            CloseLuch();
        }
        else
        {
            OpenLuch("Inventory", "Info");
        }
    }

    public void OpenLuch(string left, string right)
    {
        if (m_pLUCH == null)
        {
            return;
        }

        // The count rises only when Open reports success. The matching decrease comes from the
        // OnClose subscription made in Start.
        if (m_pLUCH.Open(left, right))
        {
            fullscreenWinCount += 1;
        }
    }

    public void CloseLuch()
    {
        if (m_pLUCH != null)
        {
            m_pLUCH.Close();
        }
    }

    /// <summary>
    /// Attached to the hint window's OpenCallback in Start.
    /// </summary>
    private void OnOpenModal()
    {
        fullscreenWinCount += 1;
    }

    /// <summary>
    /// Attached to the LUCH OnClose event and the hint window's CloseCallback. The setter ignores a
    /// drop below zero.
    /// </summary>
    private void OnCloseModal()
    {
        fullscreenWinCount -= 1;
    }

    /// <summary>
    /// The menu key only opens the menu; closing goes through CloseMainMenu.
    /// </summary>
    private void OnMenuButton()
    {
        if (m_pMainMenu != null && m_pMainMenu.gameObject.activeSelf)
        {
            return;
        }

        ShowMainMenu();
    }

    public void OpenMainMenu()
    {
        // Plays the same sound as the LUCH toggle, then follows the same path as the menu key.
        PlaySound("luch_on_off");
        ShowMainMenu();
    }

    private void ShowMainMenu()
    {
        if (!m_pMainMenu)
        {
            return;
        }

        // Unimportant popups are closed before the menu opens. The counter increase then switches
        // the state to FullScreenMenu, which pauses the game and hides the HUD.
        UIPopupWindow.CloseNotImportantPopups();

        m_pMainMenu.OpenMenu();

        fullscreenWinCount += 1;
    }

    public void CloseMainMenu()
    {
        if (!m_pMainMenu)
        {
            return;
        }

        m_pMainMenu.CloseMenu();

        // When this brings the count to zero, the setter returns the state to InGame, or to
        // PopupWindow if popups remain open.
        fullscreenWinCount -= 1;
    }

    // panel
    public void OpenInteractionPanel(string panelType)
    {
        // Refused while a fullscreen menu is open, and open popups are closed first. The panel
        // opens only when a player, an Entity use target and the static panel instance all exist.
        switch (state)
        {
            case UIState.FullScreenMenu:
                return;

            case UIState.PopupWindow:
                UIPopupWindow.CloseNotImportantPopups();
                break;
        }

        if (m_pPlayer != null && useTargetEntity != null && UIInteractionPanel.instance != null)
        {
            UIInteractionPanel.instance.Open(panelType, useTargetEntity);
        }
    }

    public void CloseInteractionPanel()
    {
        if (UIInteractionPanel.instance != null)
        {
            UIInteractionPanel.instance.Close();
        }
    }

    private UIAtlas GetAtlas(string atlasName)
    {
        // A linear search that logs every atlas name it checks, returning the first match or null.
        for (var i = 0; i < m_pAtlasPool.Count; i++)
        {
            Debug.Log("Atlas " + m_pAtlasPool[i].name);
            if (m_pAtlasPool[i].name == atlasName)
            {
                return m_pAtlasPool[i];
            }
        }

        return null;
    }

    // On game signals from a player
    private Value OnPlayerChangeAimTarget(CoreObject sender, int signalType, params Value[] optional)
    {
        // Ignored while the player is placing an item, because OnChangeActionType shows the
        // placement hint in that mode.
        if (m_pPlayer == null || m_pPlayer.actionType == Player.ActionType.UseItem)
        {
            return false;
        }

        // A target that is not an Entity becomes null, and ShowHint then hides the label. The only
        // exception is a hidden player with no target, where the current hint is left as it is.
        var newTarget = m_pPlayer.aimTarget as Entity;

        if (newTarget == null && m_pPlayer.isHidden)
        {
            // nothing to do here
            return true;
        }

        ShowHint(newTarget);

        return true;
    }

    private Value OnPlayerChangeUseTarget(CoreObject sender, int signalType, params Value[] optional)
    {
        if (m_pPlayer == null)
        {
            return false;
        }
        if (m_pPlayer.useTarget == null)
        {
            return false;
        }

        // When the player has no use target, the method returns false and m_pUseTarget keeps its
        // previous value. Otherwise the new target and its long-use flag go to SceneUIHandler.
        m_pUseTarget = m_pPlayer.useTarget as BaseEntity;

        SceneUIHandler.instance.ProcessUseEntity(m_pUseTarget, m_pPlayer.isUseTargetLong);

        return true;
    }

    private Value OnChangeBleeding(CoreObject sender, int signalType, params Value[] optional)
    {
        // Each condition handler looks up its icon through a one-argument TryGetValue and passes
        // the player's level for that condition. ChangeStatusIcon returns false when the widget it
        // gets is null.
        return ChangeStatusIcon(m_pHUD.TryGetValue("BleedingIcon"), m_pPlayer.playerData.bleedingType);
    }

    private Value OnChangeBurns(CoreObject sender, int signalType, params Value[] optional)
    {
        return ChangeStatusIcon(m_pHUD.TryGetValue("BurnsIcon"), m_pPlayer.playerData.burnsType);
    }

    private Value OnChangeDehydration(CoreObject sender, int signalType, params Value[] optional)
    {
        return ChangeStatusIcon(m_pHUD.TryGetValue("DehydrationIcon"), m_pPlayer.playerData.dehydrationType);
    }

    private Value OnChangeFatigue(CoreObject sender, int signalType, params Value[] optional)
    {
        return ChangeStatusIcon(m_pHUD.TryGetValue("FatigueIcon"), m_pPlayer.playerData.fatigueType);
    }

    private Value OnChangeFractures(CoreObject sender, int signalType, params Value[] optional)
    {
        return ChangeStatusIcon(m_pHUD.TryGetValue("FractureIcon"), m_pPlayer.playerData.fracturesType);
    }

    private Value OnChangeHunger(CoreObject sender, int signalType, params Value[] optional)
    {
        return ChangeStatusIcon(m_pHUD.TryGetValue("HungerIcon"), m_pPlayer.playerData.hungerType);
    }

    private Value OnChangeTemperature(CoreObject sender, int signalType, params Value[] optional)
    {
        return ChangeStatusIcon(m_pHUD.TryGetValue("TemperatureIcon"), m_pPlayer.playerData.temperatureType);
    }

    /// <summary>
    /// Maps a condition level to the icon's visibility and colour. 0 hides the icon, 1 shows it
    /// green, 2 yellow, and any other value up to 255 red.
    /// </summary>
    private bool ChangeStatusIcon(UIWidget icon, byte statusVal)
    {
        if (icon == null)
        {
            return false;
        }

        if (statusVal == 0)
        {
            NGUITools.SetActive(icon.gameObject, false);
        }
        else
        {
            if (!icon.gameObject.activeSelf)
            {
                NGUITools.SetActive(icon.gameObject, true);
            }

            icon.color = statusVal == 1
                ? SceneUIConsts.C_GREEN : statusVal == 2
                    ? SceneUIConsts.C_YELLOW : SceneUIConsts.C_RED;
        }

        return true;
    }

    private Value UpdatePlayerConditions(CoreObject sender, int signalType, params Value[] optional)
    {
        // The first optional value is cast to a string naming one condition, such as "burns", and
        // only that icon is refreshed. An unrecognised name does nothing but still returns true.
        if (optional.Length == 0)
        {
            return false;
        }

        string conditionInfo = (string)optional[0];
        if (string.IsNullOrEmpty(conditionInfo))
        {
            return false;
        }

        if (conditionInfo == "bleeding")
        {
            OnChangeBleeding(sender, signalType);
        }
        else if (conditionInfo == "burns")
        {
            OnChangeBurns(sender, signalType);
        }
        else if (conditionInfo == "dehydration")
        {
            OnChangeDehydration(sender, signalType);
        }
        else if (conditionInfo == "fatigue")
        {
            OnChangeFatigue(sender, signalType);
        }
        else if (conditionInfo == "fractures")
        {
            OnChangeFractures(sender, signalType);
        }
        else if (conditionInfo == "hunger")
        {
            OnChangeHunger(sender, signalType);
        }
        else if (conditionInfo == "temperature")
        {
            OnChangeTemperature(sender, signalType);
        }

        return true;
    }

    private Value OnChangeActiveWeapon(CoreObject sender, int signalType, params Value[] optional)
    {
        // Two paths. With no weapon, the cached item is cleared so the next weapon counts as
        // switched, and the unarmed icon replaces the weapon and ammo widgets. With a weapon,
        // textures are reassigned only on a switch, while the ammo labels are rewritten on every
        // call.
        var w = m_pPlayer.activeWeapon;

        UIWidget widget = null;

        if (w == null || w.inventoryItem == null)
        {
            // unload weapon information from memory for re-updating it in the future
            if (cachedHUDWeapon != null)
            {
                cachedHUDWeapon = null;
            }

            // setting weapon icon hidden
            if (m_pHUD.TryGetValue("WeaponIcon", out widget))
            {
                NGUITools.SetActive(widget.gameObject, false);
            }
            // setting unarmed icon visible
            if (m_pHUD.TryGetValue("UnarmedIcon", out widget))
            {
                NGUITools.SetActive(widget.gameObject, true);
            }

            // deactivate ammo group
            if (m_pHUD.TryGetValue("AmmoGroup", out widget))
            {
                NGUITools.SetActive(widget.gameObject, false);
            }

            return true;
        }

        // Compares the cached inventory item with the current one by reference. A reload of the
        // same weapon leaves weaponSwitched false, so only the ammo numbers change.
        bool weaponSwitched = cachedHUDWeapon != w.inventoryItem;
        if (weaponSwitched)
        {
            cachedHUDWeapon = w.inventoryItem;
        }

        // setting unarmed icon hidden
        if (m_pHUD.TryGetValue("UnarmedIcon", out widget))
        {
            if (widget.gameObject.activeSelf)
            {
                NGUITools.SetActive(widget.gameObject, false);
            }
        }

        // updating weapon icon
        if (m_pHUD.TryGetValue("WeaponIcon", out widget))
        {
            var iconTexture = widget as UITexture;
            if (!iconTexture.gameObject.activeSelf)
            {
                NGUITools.SetActive(iconTexture.gameObject, true);
            }

            if (weaponSwitched)
            {
                iconTexture.mainTexture = w.inventoryItem.data.itemInfo.atlas;
                iconTexture.uvRect = w.inventoryItem.data.itemInfo.atlasCoords;
            }
        }

        // updating ammo information
        if (w.weaponData == null || w.weaponData.isMelee)
        {
            // deactivate ammo group
            if (m_pHUD.TryGetValue("AmmoGroup", out widget))
            {
                NGUITools.SetActive(widget.gameObject, false);
            }
        }
        else
        {
            // activate ammo group
            if (m_pHUD.TryGetValue("AmmoGroup", out widget))
            {
                NGUITools.SetActive(widget.gameObject, true);
            }

            // setting counter
            if (m_pHUD.TryGetValue("AmmoCountLabel", out widget))
            {
                (widget as UILabel).text = w.weaponData.ammoCounter.ToString();
            }

            // setting available
            if (m_pHUD.TryGetValue("AmmoAvailableLabel", out widget))
            {
                (widget as UILabel).text = w.weaponData.AvailableAmmo().ToString();
            }

            // The ammo icon texture changes only when the weapon changes, like the weapon icon
            // above.
            if (weaponSwitched)
            {
                if (m_pHUD.TryGetValue("AmmoIcon", out widget))
                {
                    var ammoIcon = widget as UITexture;

                    ammoIcon.mainTexture = w.weaponData.ammoInfo.atlas;
                    ammoIcon.uvRect = w.weaponData.ammoInfo.atlasCoords;
                }
            }
        }

        return true;
    }

    private Value OnPlayerChangeUseItem(CoreObject sender, int signalType, params Value[] optional)
    {
        // Without an active item the whole item group is hidden. Otherwise the group is shown,
        // with the item's atlas texture and its quantity as text.
        var item = m_pPlayer.activeItem;

        UIWidget widget = null;

        // remove 
        if (item == null)
        {
            if (m_pHUD.TryGetValue("ItemGroup", out widget))
            {
                NGUITools.SetActive(widget.gameObject, false);
            }
        }
        // update item info
        else
        {
            if (m_pHUD.TryGetValue("ItemGroup", out widget))
            {
                NGUITools.SetActive(widget.gameObject, true);
            }

            if (m_pHUD.TryGetValue("ItemIcon", out widget))
            {
                var itemIcon = widget as UITexture;
                itemIcon.mainTexture = item.itemData.itemInfo.atlas;
                itemIcon.uvRect = item.itemData.itemInfo.atlasCoords;
            }

            if (m_pHUD.TryGetValue("ItemLabel", out widget))
            {
                (widget as UILabel).text = item.itemData.quantity.ToString();
            }
        }

        return true;
    }

    private Value OnPlayerDie(CoreObject sender, int signalType, params Value[] optional)
    {
        // Death hides the HUD; Update also stops reading input while the player is dead.
        SetHudVisibility(false);
        return true;
    }

    private Value OnPlayerChangeParentEntity(CoreObject sender, int signalType, params Value[] optional)
    {
        UIWidget widget = null;

        // Inside an entity the weapon group is hidden. In a vehicle, the vehicle group is shown
        // through the indexer, so it needs a widget named VehicleGroup, and the speed coroutine
        // starts. Inside any other entity, that entity's hint is shown.
        if (m_pPlayer.isInEntity)
        {
            if (m_pHUD.TryGetValue("WeaponGroup", out widget))
            {
                NGUITools.SetActive(widget.gameObject, false);
            }

            if (m_pPlayer.isInVehicle)
            {
                NGUITools.SetActive(m_pHUD["VehicleGroup"].gameObject, true);
                StartCoroutine("UpdateVehicleState");
            }
            else
            {
                ShowHint(m_pPlayer.parentEntity);
            }
        }
        else
        {
            // On leaving, the vehicle coroutine is stopped by name only if the vehicle group is
            // still visible. The weapon group returns and the hint label is hidden.
            if (m_pHUD.TryGetValue("VehicleGroup", out widget) && widget.gameObject.activeSelf)
            {
                StopCoroutine("UpdateVehicleState");
                NGUITools.SetActive(widget.gameObject, false);
            }

            if (m_pHUD.TryGetValue("WeaponGroup", out widget))
            {
                NGUITools.SetActive(widget.gameObject, true);
            }

            ShowHint(null);
        }

        return true;
    }

    private Value OnWeaponReloaded(CoreObject sender, int signalType, params Value[] optional)
    {
        // Redraws the weapon HUD with the active-weapon signal type. The inventory item is
        // unchanged, so only the ammo labels update.
        OnChangeActiveWeapon(sender, Player.ON_CHANGE_ACTIVE_WEAPON);
        return true;
    }

    private Value OnWeaponStartReload(CoreObject sender, int signalType, params Value[] optional)
    {
        // Starts the reload animation, which ends itself once the player is no longer reloading.
        StartCoroutine("WeaponReloading");
        return true;
    }

    private Value OnStartAction(CoreObject sender, int signalType, params Value[] optional)
    {
        // A repeated start exits at once because of m_pIsInActionProgress.
        StartCoroutine("ActionProgress");
        return true;
    }

    private Value OnActionCompleted(CoreObject sender, int signalType, params Value[] optional)
    {
        // Needs at least two optional values. After the action, the use target's hint is restored
        // unless the player is inside an entity.
        if (optional.Length < 2)
        {
            Debug.LogError("Wrong optional params!");
            return false;
        }

        int consumeItem = optional[0].ToInt();
        bool backToBag = optional[1].ToBool();

        if (!m_pPlayer.isInEntity)
        {
            ShowHint(m_pPlayer.useTarget as Entity);
        }

        return true;
    }

    private Value OnChangeActionType(CoreObject sender, int signalType, params Value[] optional)
    {
        if (m_pPlayer == null)
        {
            return false;
        }

        // In item-placing mode the action label shows the action key and the translated "Set up"
        // plus the item name. It returns false when there is no active inventory item or no
        // ActionLabel widget.
        if (m_pPlayer.actionType == Player.ActionType.UseItem)
        {
            if (m_pPlayer.activeItem == null || m_pPlayer.activeItem.inventoryItem == null)
            {
                return false;
            }

            var hint = m_pHUD.TryGetValue("ActionLabel") as UILabel;
            if (hint == null)
            {
                return false;
            }

            if (!hint.gameObject.activeSelf)
            {
                NGUITools.SetActive(hint.gameObject, true);
            }

            hint.text = SceneUIHandler.instance.FormatActionHint(           // [ E ]: PLACE_OBJECT_NAME
                "\"" + Control.GetText("action") + "\"",                    // [ E ]
                Tr.T("Set up") + " " + Tr.T(m_pPlayer.activeItem.inventoryItem.name), // PLACE_OBJECT_NAME
                null                                                        // there can be some additional info
            );
        }
        else
        {
            // Any other action type restores the normal aim-target hint by rerunning that handler.
            OnPlayerChangeAimTarget(m_pPlayer, Player.ON_CHANGE_AIM_TARGET, m_pPlayer.aimTarget);
        }

        return true;
    }

    private Value OnPlayerChangeInventory(CoreObject sender, int signalType, params Value[] optional)
    {
        // Any inventory update or removal refreshes the active item's count and the overload icon.
        UpdateHUDItemCount();
        CheckPlayerOverload();

        return true;
    }

    private Value OnEquipInventoryItem(CoreObject sender, int signalType, params Value[] optional)
    {
        if (m_pPlayer == null || optional.Length < 2)
        {
            return false;
        }

        // The first optional value is the slot and the second the item. Equipping into any of the
        // three bag slots rechecks overload, and equipping into the slot equal to activeWeapon
        // redraws the weapon HUD.
        InventorySlot slot = optional[0].ToObject() as InventorySlot;
        InventoryItem item = optional[1].ToObject() as InventoryItem;

        if (slot == m_pPlayer.bag1Slot || slot == m_pPlayer.bag2Slot || slot == m_pPlayer.bag3Slot)
        {
            CheckPlayerOverload();
        }
        else if (slot == m_pPlayer.activeWeapon)
        {
            OnChangeActiveWeapon(sender, Player.ON_CHANGE_ACTIVE_WEAPON, null);
        }

        return true;
    }

    private void UpdateHUDItemCount()
    {
        // Does nothing without a player or an active item; only the quantity text changes.
        if (m_pPlayer == null || m_pPlayer.activeItem == null)
        {
            return;
        }

        UIWidget widget = null;

        if (m_pHUD.TryGetValue("ItemLabel", out widget))
        {
            (widget as UILabel).text = m_pPlayer.activeItem.itemData.quantity.ToString();
        }
    }

    private void CheckPlayerOverload()
    {
        if (m_pPlayer == null)
        {
            return;
        }

        UIWidget widget = null;
        if (m_pHUD.TryGetValue("OverloadIcon", out widget))
        {
            // The overload icon is switched only when its visibility differs from the player's
            // overload flag.
            if (widget.gameObject.activeSelf != m_pPlayer.isOverload)
            {
                NGUITools.SetActive(widget.gameObject, m_pPlayer.isOverload);
            }
        }
    }

    private Value OnPlayerUpdate(CoreObject sender, int signalType, params Value[] optional)
    {
        // Re-activates the UI root that InitHUD hid, then runs every handler once so the HUD
        // matches the current player state. This covers targets, item, conditions, weapon, parent
        // entity and inventory. Without a UI root it logs and returns false.
        if (m_pUIRoot != null)
        {
            if (!m_pUIRoot.gameObject.activeSelf)
            {
                NGUITools.SetActive(m_pUIRoot.gameObject, true);
            }

            OnPlayerChangeAimTarget(sender, signalType);
            OnPlayerChangeUseItem(sender, signalType);
            OnPlayerChangeUseTarget(sender, signalType);

            OnChangeBleeding(sender, signalType);
            OnChangeBurns(sender, signalType);
            OnChangeDehydration(sender, signalType);
            OnChangeFatigue(sender, signalType);
            OnChangeFractures(sender, signalType);
            OnChangeHunger(sender, signalType);
            OnChangeTemperature(sender, signalType);

            OnChangeActiveWeapon(sender, signalType);
            OnPlayerChangeParentEntity(sender, signalType);

            OnPlayerChangeInventory(sender, signalType);

            return true;
        }

        Debug.LogError("HUD Root not found! HUD will not be displayed!");
        return false;
    }

    private Value OnRestingCanceled(CoreObject sender, int signalType, params Value[] optional)
    {
        // Shows a translated notice through the static messenger path.
        ShowMessage(Tr.T("I can't sleep now"));

        return true;
    }

    // ILinkable methods
    public override void OnCreateLink(ILinkable another)
    {
        // A Player link stores the player, connects its signals and resyncs the whole HUD. A
        // SceneManager link only connects the resting-canceled signal.
        if (another is Player)
        {
            var p = another as Player;
            m_pPlayer = p;
            // m_pPlayer must be assigned before this call, because RegisterPlayer returns early
            // when the player property is null.
            RegisterPlayer(p);

            Debug.Log("Player linked!");

            OnPlayerUpdate(player, Player.ON_UPDATE);
        }
        else if (another is SceneManager)
        {
            var mgr = another as SceneManager;

            Tools.ConnectSignal(
                mgr,
                SceneManager.ON_RESTING_CANCELED,
                this,
                OnRestingCanceled
            );
        }
    }

    public override void OnDestroyLinks(List<ILinkable> links)
    {
        // Any Player among the removed links clears m_pPlayer. The HUD coroutines loop while
        // m_pPlayer is non-null, so they end on their next frame.
        foreach (var lnk in links)
        {
            var p = lnk as Player;
            if (p != null)
            {
                m_pPlayer = null;
                Debug.Log("Player unlinked!");
            }
        }
    }

    // public statics
    public static void PlaySound(string soundName)
    {
        // Looks up the UI sound info by name and plays it through AudioManager.
        AudioManager.PlayEffect(InfoManager.GetUIAudioInfo(soundName));
    }

    // public methods
    public void SetHudVisibility(bool visible)
    {
        // Showing activates the HUD root. Hiding depends on the state: PopupWindow closes
        // unimportant popups, FullScreenMenu closes the main menu and LUCH, SidePanel closes the
        // panel at once and hides the root, and InGame only hides the root.
        if (visible)
        {
            if (m_pIsVisible)
            {
                return;
            }

            if (m_pHUDRoot != null)
            {
                NGUITools.SetActive(m_pHUDRoot.gameObject, true);
            }

            m_pIsVisible = true;
        }
        else
        {
            if (!m_pIsVisible)
            {
                return;
            }

            switch (state)
            {
                case UIState.PopupWindow:
                    UIPopupWindow.CloseNotImportantPopups();
                    break;

                case UIState.FullScreenMenu:
                    // Closing these lowers the fullscreen counter. At zero the state setter runs,
                    // and it re-activates the HUD root only while the player is alive.
                    CloseMainMenu();
                    CloseLuch();
                    break;

                case UIState.SidePanel:
                    if (m_pInteractionPanel != null)
                    {
                        m_pInteractionPanel.CloseImmediately();
                    }

                    if (m_pHUDRoot != null)
                    {
                        NGUITools.SetActive(m_pHUDRoot.gameObject, false);
                    }
                    break;

                case UIState.InGame:
                    if (m_pHUDRoot != null)
                    {
                        NGUITools.SetActive(m_pHUDRoot.gameObject, false);
                    }
                    break;
            }

            m_pIsVisible = false;
        }
    }

    public bool UseEntityContext(Entity entity)
    {
        // Builds the action list for the entity. With three or more actions a context menu opens
        // and the method returns true. With exactly two, the first action runs at once. With
        // fewer, nothing happens; those last two cases return false.
        var ctx = new UIContextEntity(entity);
        var n = ctx.actions.Length;

        if (n > 2)
        {
            // if we have more than two actions - open context menu
            contextMenu.OpenMenu("Select action", ctx);
            return true;
        }
        else if (n == 2)
        {
            // otherwise - invoke first
            ctx.actions[0].callback.Invoke();
        }

        return false;
    }

    private void ShowHint(Entity e)
    {
        UIWidget widget = null;
        // A null entity hides the label. Otherwise the label shows the translated name and
        // SceneUIHandler's action hint on the next line. An item not stored separately gets its
        // quantity appended, so a stack of 5 reads "Name x5".
        if (!m_pHUD.TryGetValue("ActionLabel", out widget))
        {
            return;
        }

        var hint = widget as UILabel;

        if (e == null)
        {
            if (hint.gameObject.activeSelf)
            {
                NGUITools.SetActive(hint.gameObject, false);
            }

            return;
        }

        if (!hint.gameObject.activeSelf)
        {
            NGUITools.SetActive(hint.gameObject, true);
        }

        string quantityInfo = string.Empty;
        if (e.type == alrato.Entity.Type.Item)
        {
            var item = e as Item;
            if (!item.inventoryItem.storedSeparately)
            {
                quantityInfo = " x" + item.inventoryItem.quantity.ToString();
            }
        }

        hint.text = Tr.T(e.name) + quantityInfo + "\n"
            + SceneUIHandler.instance.GetActionHint(e);
    }

    // public static methods

    public static void ShowMessage(string message, LogType msgType)
    {
        // Does nothing when no instance or messenger exists, so callers need no checks.
        if (s_instance == null || s_instance.m_pMessenger == null)
        {
            return;
        }

        s_instance.m_pMessenger.ShowMessage(message, msgType);
    }

    public static void ShowMessage(string message)
    {
        ShowMessage(message, LogType.Log);
    }

    public void UpdateAllSlots()
    {
        // An open LUCH refreshes both of its panels. Otherwise, only in the SidePanel state, the
        // interaction panel refreshes its slots.
        if (m_pLUCH.gameObject.activeSelf)
        {
            UILUCHPanel.leftPanel.UpdateSlotsInfo();
            UILUCHPanel.rightPanel.UpdateSlotsInfo();
        }
        else if (m_pState == UIState.SidePanel)
        {
            m_pInteractionPanel.UpdateAllSlots();
        }
    }

    private void RegisterPlayer(Player p)
    {
        // Checks the stored player rather than p, so OnCreateLink assigns m_pPlayer first.
        if (player == null)
        {
            return;
        }

        // Both inventory update and removal go to OnPlayerChangeInventory, and ON_UPDATE triggers
        // the full resync in OnPlayerUpdate.
        Tools.ConnectSignal(
            p,
            Player.ON_CHANGE_CONDITION,
            this,
            UpdatePlayerConditions
        );
        Tools.ConnectSignal(
            p,
            Player.ON_CHANGE_ACTIVE_WEAPON,
            this,
            OnChangeActiveWeapon
        );
        Tools.ConnectSignal(
            p,
            Player.ON_CHANGE_USE_ITEM,
            this,
            OnPlayerChangeUseItem
        );
        Tools.ConnectSignal(
            p,
            Chr.ON_DIE,
            this,
            OnPlayerDie
        );
        Tools.ConnectSignal(
            p,
            Player.ON_CHANGE_PARENT_ENTITY,
            this,
            OnPlayerChangeParentEntity
        );
        Tools.ConnectSignal(
            p,
            Player.ON_CHANGE_AIM_TARGET,
            this,
            OnPlayerChangeAimTarget
        );
        Tools.ConnectSignal(
            p,
            Player.ON_CHANGE_USE_TARGET,
            this,
            OnPlayerChangeUseTarget
        );
        Tools.ConnectSignal(
            p,
            Player.ON_WEAPON_START_RELOAD,
            this,
            OnWeaponStartReload
        );
        Tools.ConnectSignal(
            p,
            Player.ON_WEAPON_RELOADED,
            this,
            OnWeaponReloaded
        );
        Tools.ConnectSignal(
            p,
            Player.ON_START_ACTION,
            this,
            OnStartAction
        );
        Tools.ConnectSignal(
            p,
            Player.ON_ACTION_COMPLETED,
            this,
            OnActionCompleted
        );
        Tools.ConnectSignal(
            p,
            Player.ON_CHANGE_ACTION_TYPE,
            this,
            OnChangeActionType
        );
        Tools.ConnectSignal(
            p,
            alrato.Entity.ON_UPDATE_INVENTORY_ITEMS,
            this,
            OnPlayerChangeInventory
        );
        Tools.ConnectSignal(
            p,
            alrato.Entity.ON_REMOVE_INVENTORY_ITEMS,
            this,
            OnPlayerChangeInventory
        );
        Tools.ConnectSignal(
            p,
            alrato.Entity.ON_EQUIP_INVENTORY_SLOT,
            this,
            OnEquipInventoryItem
        );
        Tools.ConnectSignal(
            p,
            Player.ON_UPDATE,
            this,
            OnPlayerUpdate
        );
    }

    ///
    /// Updaters for every UI part
    ///
    private void UpdateVehicleEngineStatus(Vehicle vehicle)
    {
        // The engine icon is green when the engine runs and red when it does not. The label offers
        // "Stop" or "Start" engine and fills {0} with the control text for the engine toggle key.
        if (m_pHUD.ContainsKey("EngineStatusIcon"))
        {
            m_pHUD["EngineStatusIcon"].color = vehicle.engineIsStarted ? Color.green : Color.red;
        }

        if (m_pHUD.ContainsKey("EngineStatusLabel"))
        {
            (m_pHUD["EngineStatusLabel"] as UILabel).text = string.Format(
                Tr.T((vehicle.engineIsStarted ? "Stop" : "Start") + " engine (\"{0}\")"),
                Control.GetText("vehicle_engine_toggle")
            );
        }
    }

    // Coroutines
    private IEnumerator UpdateVehicleState()
    {
        // Exits when the player is in no vehicle. The vehicle is read once, then each frame the
        // speed label shows the speed cut to an integer, so 57.9 shows "57". Engine widgets are
        // redrawn only when the engine state changes.
        if (m_pPlayer == null || m_pPlayer.parentVehicle == null)
        {
            yield break;
        }

        if (m_pHUD.ContainsKey("KmhLabel"))
        {
            (m_pHUD["KmhLabel"] as UILabel).text = Tr.T("KM/H");
        }

        var vehicle = m_pPlayer.parentVehicle;

        UpdateVehicleEngineStatus(vehicle);

        var oldEngineStatus = vehicle.engineIsStarted;

        while (m_pPlayer != null && vehicle != null)
        {
            // update engine status
            if (oldEngineStatus != vehicle.engineIsStarted)
            {
                UpdateVehicleEngineStatus(vehicle);
                oldEngineStatus = vehicle.engineIsStarted;
            }

            // update speed
            if (m_pHUD.ContainsKey("SpeedLabel"))
            {
                (m_pHUD["SpeedLabel"] as UILabel).text = ((int)vehicle.speedKmH).ToString();
            }

            yield return null;
        }
    }

    private IEnumerator DragIconFadeIn()
    {
        // The icon's alpha is passed time divided by DRAG_ICON_SHOWHIDE_TIME, starting one frame
        // in. With a show time of 0.2 and frames of 0.05, alpha goes 0.25, 0.5, 0.75, then the
        // loop ends and alpha is set to 1.
        var passedTime = CoreManager.realDeltaTime;

        while (passedTime < SceneUIConsts.DRAG_ICON_SHOWHIDE_TIME)
        {
            m_pDragIcon.alpha = passedTime / SceneUIConsts.DRAG_ICON_SHOWHIDE_TIME;
            yield return null; // wait for 1 frame

            // When the icon is hidden mid-fade, the coroutine stops without forcing full opacity.
            if (!m_pDragIcon.gameObject.activeSelf)
            {
                // sometimes this icon can be deactivated in the middle of loop, we have to check this
                yield break;
            }

            passedTime += CoreManager.realDeltaTime;
        }

        m_pDragIcon.alpha = 1.0f;
    }

    private IEnumerator WeaponReloading()
    {
        if (m_pPlayer == null)
        {
            yield break;
        }

        if (!m_pReloadingTexture.gameObject.activeSelf)
        {
            NGUITools.SetActive(m_pReloadingTexture.gameObject, true);
        }

        // The reload texture holds nine frames side by side. The frame index is floor(progress /
        // (1/9)), so progress 0.5 gives frame 4 and a uvRect starting near 0.444 with width 1/9.
        // Progress 1.0 would give 9, so it is clamped to 8.
        var frames = 9;
        var frameXSize = 1.0f / frames;
        var curFrame = -1;

        while (m_pPlayer != null && m_pPlayer.isReloading)
        {
            var curValue = m_pPlayer.weaponActionProgress;
            var newFrame = Mathf.FloorToInt(curValue / frameXSize);

            // works correctly with value = 1.0f
            if (newFrame >= frames)
            {
                newFrame = frames - 1;
            }

            if (curFrame != newFrame)
            {
                curFrame = newFrame;
                // The uvRect is reassigned only when the frame index changes, not every frame.
                m_pReloadingTexture.uvRect = new Rect(curFrame * frameXSize, 0f, frameXSize, 1f);
            }

            yield return null;
        }

        NGUITools.SetActive(m_pReloadingTexture.gameObject, false);
    }

    private IEnumerator ActionProgress()
    {
        // Below ACTION_PROGRESS_DELAY the bar stays hidden. After that its value is (progress -
        // delay) / 0.75, so progress at delay + 0.375 gives 0.5 and delay + 0.75 gives a full bar.
        if (m_pActionProgressBar == null || m_pPlayer == null)
        {
            // no one can see it now
            yield break;
        }

        // allow only one instance of this coroutine
        if (m_pIsInActionProgress)
        {
            yield break;
        }
        m_pIsInActionProgress = true;

        while (m_pPlayer != null && m_pPlayer.isInAlternativeAction)
        {
            // we want to see action progress only after we hold lmb for a while
            if (m_pPlayer.alternativeActionProgress < SceneUIConsts.ACTION_PROGRESS_DELAY)
            {
                if (m_pActionProgressBar.gameObject.activeSelf)
                {
                    NGUITools.SetActive(m_pActionProgressBar.gameObject, false);
                }
            }
            else
            {
                if (!m_pActionProgressBar.gameObject.activeSelf)
                {
                    NGUITools.SetActive(m_pActionProgressBar.gameObject, true);
                }

                // and we want it to fill progressbar instantly
                m_pActionProgressBar.value = (m_pPlayer.alternativeActionProgress - SceneUIConsts.ACTION_PROGRESS_DELAY) / 0.75f;
            }

            yield return null;
        }

        // it can be disabled when player died during action
        if (m_pActionProgressBar.gameObject.activeSelf)
        {
            // The bar is hidden and the guard flag cleared once the action ends or the player is
            // gone.
            NGUITools.SetActive(m_pActionProgressBar.gameObject, false);
        }

        m_pIsInActionProgress = false;
    }


    public override int type
    {
        // The manager type identifier that the Manager base uses for this class.
        get { return alrato.Manager.Ui; }
    }

    public static SceneUIManager instance
    {
        get { return s_instance; }
    }

    public static UIState state
    {
        // Reports InGame when no instance exists.
        get { return s_instance == null ? UIState.InGame : s_instance.m_pState; }

        set
        {
            // Ignores a missing instance and an unchanged value. PopupWindow is accepted only from
            // InGame, so a popup never replaces a fullscreen menu or a side panel.
            if (s_instance == null || s_instance.m_pState == value)
            {
                return;
            }

            if (value == UIState.PopupWindow && s_instance.m_pState != UIState.InGame)
            {
                // PopupWindow state can be activated only in the Ingame state
                return;
            }

            s_instance.m_pState = value;

            // Entering FullScreenMenu pauses the game, closes the side panel and unimportant
            // popups, and hides the HUD. Any other state resumes a paused game and shows the HUD
            // only while the player is alive.
            if (s_instance.m_pState == UIState.FullScreenMenu)
            {
                CoreManager.Pause();

                if (s_instance.m_pInteractionPanel.isOpened)
                {
                    s_instance.m_pInteractionPanel.CloseImmediately();
                }

                UIPopupWindow.CloseNotImportantPopups();

                // deactivating HUD only if we have already awakened HUD root
                if (s_instance.m_pHUDRoot != null)
                {
                    NGUITools.SetActive(s_instance.m_pHUDRoot.gameObject, false);
                }
            }
            else
            {
                if (CoreManager.isPaused)
                {
                    CoreManager.Resume();
                }

                if (s_instance.m_pHUDRoot != null && Player.instance != null && !Player.instance.isDead)
                {
                    NGUITools.SetActive(s_instance.m_pHUDRoot.gameObject, true);
                }
            }

            // Window detection is on in every state except InGame.
            if (s_instance.m_pWindowDetector != null)
            {
                if (value == UIState.InGame)
                {
                    if (s_instance.m_pWindowDetector.detectionOn)
                    {
                        s_instance.m_pWindowDetector.detectionOn = false;
                    }
                }
                else if (!s_instance.m_pWindowDetector.detectionOn)
                {
                    s_instance.m_pWindowDetector.detectionOn = true;
                }
            }
        }
    }

    public int fullscreenWinCount
    {
        get { return m_pFullscreenWinCount; }

        private set
        {
            // Negative or unchanged values are ignored. For example, LUCH plus the hint window
            // gives 2; closing the hint leaves 1 and FullScreenMenu; closing the LUCH reaches 0
            // and leaves the fullscreen state.
            if (value < 0 || m_pFullscreenWinCount == value)
            {
                return;
            }

            m_pFullscreenWinCount = value;

            if (m_pFullscreenWinCount == 0)
            {
                // InGame is set before PopupWindow because the state setter accepts PopupWindow
                // only from InGame, and a direct switch from FullScreenMenu would be refused.
                state = UIState.InGame;
                if (UIPopupWindow.openedPopups.Count > 0)
                {
                    state = UIState.PopupWindow;
                }
            }
            else
            {
                state = UIState.FullScreenMenu;
            }
        }
    }

    public static bool inGame
    {
        get { return s_instance == null ? false : s_instance.m_pState == UIState.InGame; }
    }

    public static bool isMouseOverWindow
    {
        // False in InGame or without a window detector; otherwise the detector decides.
        get { return s_instance == null ? false : (s_instance.m_pState == UIState.InGame ? false :
            (s_instance.m_pWindowDetector != null ? s_instance.m_pWindowDetector.isMouseOverWindow : false)); }
    }

    public static bool isPlayerLinked
    {
        get { return s_instance != null && s_instance.m_pPlayer != null; }
    }

    public Player player
    {
        get { return m_pPlayer; }
    }

    public Vector2 screenCenterOffset
    {
        // The horizontal offset equals the screen space the interaction panel uses; the vertical
        // offset is always zero.
        get { return new Vector2(UIInteractionPanel.usedScreenSpace, 0.0f); }
    }

    public ContextMenu contextMenu
    {
        get { return m_pContextMenu; }
    }

    public UIWidget poolRoot
    {
        get { return m_pPoolRoot; }
    }

    InventoryItem cachedHUDItem
    {
        // Slot 0 of the cache array holds the HUD item.
        get { return m_pHudInfoCache[0]; }
        set { m_pHudInfoCache[0] = value; }
    }

    InventoryItem cachedHUDWeapon
    {
        // Slot 1 holds the weapon whose icons are on screen, compared by reference in
        // OnChangeActiveWeapon to detect a switch.
        get { return m_pHudInfoCache[1]; }
        set { m_pHudInfoCache[1] = value; }
    }

    public static bool isInFullscreenMenu
    {
        get
        {
            // True in FullScreenMenu unless the only counted window is the open hint window. For
            // example, the hint alone gives false, while the hint plus the LUCH gives true.
            return s_instance == null ? false :
                (s_instance.m_pState == UIState.FullScreenMenu &&
                 !(s_instance.m_pFullscreenWinCount == 1 && s_instance.m_pHintWindow.isOpened));
        }
    }

    public static BaseEntity useTarget
    {
        // Reads the use target stored by OnPlayerChangeUseTarget straight from the instance.
        get { return s_instance.m_pUseTarget; }
    }

    public static Entity useTargetEntity
    {
        get { return s_instance.m_pUseTarget as Entity; }
    }

    public WindowHint hintWindow
    {
        get { return m_pHintWindow; }
    }

}
}
