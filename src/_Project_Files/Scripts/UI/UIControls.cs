/*
 * Holds references for a controls list, an item prefab, a container and a grid, plus an array of
 * input action names; on Start it writes to the Unity console the text InputManager returns for
 * one action at three indices.
 */
using UnityEngine;

namespace alrato
{
    public class UIControls : MonoBehaviour
    {
        [SerializeField]
        private UIControlItem m_pItemPrefab;
        [SerializeField]
        private GameObject m_pContainer;
        [SerializeField]
        private UIGrid m_pGrid;

        private string[] m_pControls = { 
                                       "aim_right",
                                       "aim_forward",
                                       "camera",
                                       "camera_rotation",
                                       "camera_movement",
                                       "move_right_priary",
                                       "move_forward_priary",
                                       "crouch",
                                       "run",
                                       "run_toggle",
                                       "unarmed",
                                       "weapon1",
                                       "weapon2",
                                       "item1",
                                       "item2",
                                       "use_item",
                                       "use_item_confirm",
                                       "reload",
                                       "flashlight",
                                       "action",
                                       "fire1",
                                       "vehicle_right_priary",
                                       "vehicle_forward_priary",
                                       "vehicle_engine_toggle",
                                       "ui_luch",
                                       "ui_open_menu"
                                     };

        private void Start()
        {
            UpdateControlsList();
        }

        private void UpdateControlsList()
        {
            // Passes 0, 1 and 2 as the second argument and logs each result with Debug.Log.
            Debug.Log(InputManager.GetText("aim_right_primary", 0));
            Debug.Log(InputManager.GetText("aim_right_primary", 1));
            Debug.Log(InputManager.GetText("aim_right_primary", 2));
        }
    }
}
