/*
 * Asset describing one slug power: name, description, base mana cost, linked Slug and portrait.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Slug Three/Slug Power")]
public class SlugPower : ScriptableObject
{
    public string Name = string.Empty;
	public string Description = string.Empty;
	public int BaseManaCost;
    public Slug Slug;
    public Sprite Portrait;
}
