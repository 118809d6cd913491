/*
 * An empty sealed component listed in the editor's Add Component menu.
 */
using UnityEngine;

namespace alrato
{
    [AddComponentMenu("CyroZo/UI/Camera")]
    public sealed class UICamera : MonoBehaviour
    {

    }
}
