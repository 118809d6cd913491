/*
 * An empty sealed component listed in the editor's Add Component menu.
 */
using UnityEngine;

namespace alrato
{
    [AddComponentMenu("CyroZo/UI/Input Manager")]
    public sealed class UIInputManager : MonoBehaviour
    {

    }
}
