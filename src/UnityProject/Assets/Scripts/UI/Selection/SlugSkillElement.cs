/*
 * Holds the image and mana-cost text that SlugSelectionElement fills for each power slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlugSkillElement : MonoBehaviour
{
    public Image SkillImage;
    public Text ManaAmount;
}
