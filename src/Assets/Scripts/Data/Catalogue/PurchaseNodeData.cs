/*
 * Asset pairing a store SKU string with the Sprite shown for it.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Slug Three/UI/PurchaseNodeData")]
public class PurchaseNodeData : ScriptableObject
{
	public string Sku;
	public Sprite Image;
}
