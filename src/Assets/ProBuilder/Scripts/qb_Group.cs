/*
 * Parents any added GameObject under this one. Hide, Show, Freeze and UnFreeze only set private
 * flags. CleanUp immediately destroys this object along with every object parented to it.
 */
using UnityEngine;

public class qb_Group : MonoBehaviour
{
	public string groupName;
	private bool visible;
	private bool frozen;
	
	public void AddObject(GameObject newObject)
	{
		newObject.transform.parent = transform;
	}
	
	public void Hide()
	{
		visible = false;
	}
	
	public void Show()
	{
		visible = true;
	}
	
	public void Freeze()
	{
		frozen = true;
	}
	
	public void UnFreeze()
	{
		frozen = false;
	}
	
	public void CleanUp()
	{
		DestroyImmediate(gameObject);
	}
}
