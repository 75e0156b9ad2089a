/*
 * On Awake, when GameUtil.IsIphoneX reports true, moves this RectTransform 140 units down if
 * isTopStretch is set, or up if only isBottomStretch is set.
 */
using FENLEVIA.Util;
using UnityEngine;

public class SafeAreaSetter : MonoBehaviour
{
	[SerializeField] private bool isTopStretch;
	[SerializeField] private bool isBottomStretch;

	private void Awake()
	{
		if (GameUtil.IsIphoneX())
		{
			var rectTrans = transform.GetComponent<RectTransform> ();
			Vector2 pos = rectTrans.anchoredPosition;
			if (isTopStretch)
			{
				pos.y -= 140;
			}
			else if(isBottomStretch)
			{
				pos.y += 140;
			}
			rectTrans.anchoredPosition = pos;
		}
	}
}
