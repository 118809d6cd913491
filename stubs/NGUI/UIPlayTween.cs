// Stand-in for NGUI's UIPlayTween: the component that plays a target's tweens on a click; the game only switches it off.
// There are no tweens in this stand-in, so a click plays nothing.
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
	public GameObject tweenTarget;
}
