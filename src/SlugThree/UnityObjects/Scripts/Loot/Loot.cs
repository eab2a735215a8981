/*
 * Serializable container for awarded slugs and a coin amount; the slug list starts out empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Loot
{
	public List<SlugObject> slugLoot;

	public int coinLoot;

	public Loot()
	{
		this.slugLoot = new List<SlugObject>();
	}
}
