/*
 * Asset holding an editor-filled array of PurchaseNodeData assets.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Slug Three/UI/PurchaseNodeDataList")]
public class PurchaseNodeDataList : ScriptableObject
{
	public PurchaseNodeData[] PurchaseNodeDatas;
}
