// Stand-in for NGUI's UIDragScrollView: passes the scroll wheel over a widget on to the scroll view it belongs to.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void Start()
	{
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
	}

	void OnScroll(float delta)
	{
		if (scrollView != null && enabled) scrollView.Scroll(delta);
	}
}
