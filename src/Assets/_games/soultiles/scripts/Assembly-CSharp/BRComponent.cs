/*
 * An empty MonoBehaviour with no fields or behaviour of its own.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.Video;

using Random = UnityEngine.Random;

public class BRComponent : MonoBehaviour
{

}
