/*
 * Each LateUpdate, copies alpha, raycast blocking and interactability from one CanvasGroup to
 * another. It does nothing until both are assigned.
 */
using UnityEngine;

public class CopyCanvasGroup : MonoBehaviour
{
	public CanvasGroup ToObserve;
	public CanvasGroup ToUpdate;
	
	// Update is called once per frame
	void LateUpdate ()
	{
		if (ToObserve != null && ToUpdate != null)
		{
			ToUpdate.alpha = ToObserve.alpha;
			ToUpdate.blocksRaycasts = ToObserve.blocksRaycasts;
			ToUpdate.interactable = ToObserve.interactable;
		}
	}
}
