// Stand-in for NGUI's UIPlayTween: a click on its object plays the target's tween forward or back, then runs onFinished.
// The one tween the game's prefabs play is a fold (a list scaled from nothing to full and back), done here at once.
using System.Collections.Generic;
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	void OnClick()
	{
		if (!enabled || tweenTarget == null) return;
		Transform t = tweenTarget.transform;
		// Scale flips at once and onFinished runs now; NGUI plays the target's tweens over time
		// and runs onFinished when they end.
		t.localScale = t.localScale.y < 0.5f ? Vector3.one : Vector3.zero;
		EventDelegate.Execute(onFinished);
	}
}
