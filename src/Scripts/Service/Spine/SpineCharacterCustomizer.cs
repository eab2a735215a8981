/*
 * Lets a character prefab point to its animator override set.
 */
using UnityEngine;

public class SpineCharacterCustomizer : MonoBehaviour
{
    public SpineCharacterAnimatorSet AnimatorSet;
}
