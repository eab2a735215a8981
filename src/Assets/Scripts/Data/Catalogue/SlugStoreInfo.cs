/*
 * Asset giving a Slug its store price and Rarity.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Slug Three/Slug Store Info")]
public class SlugStoreInfo : ScriptableObject 
{
	public Slug Slug;
	public int Price;	
	public Rarity Rarity;
}
