/*
 * Asset exposing an editor-filled list of Slug assets; callers receive the stored list itself.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Slug Three/Slug Set")]
public class SlugSet : ScriptableObject
{
    [SerializeField]
    private List<Slug> slugs;

    public List<Slug> Slugs
    {
        get { return slugs; }
    }
}
