/*
 * A Text subclass with no added members, usable anywhere Text is.
 */
using UnityEngine.UI;

public class Touchable : Text
{
}
