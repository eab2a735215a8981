using UnityEngine;

public class IDStory : ScriptableObject
{
    public string ID { get { return name; } }
}
