/*
 * Asset exposing an editor-filled list of SlugDefinition entries; the property returns the stored
 * list itself.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Slug Three/SlugInstance Set")]
public class SlugInstanceSet : ScriptableObject
{
    [SerializeField]
    private List<SlugDefinition> slugInstances;

    public List<SlugDefinition> SlugInstances
    {
        get { return slugInstances; }
    }

}
