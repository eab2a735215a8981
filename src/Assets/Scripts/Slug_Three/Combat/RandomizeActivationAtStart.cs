/*
 * At Start, sets each non-null prop active or inactive with even odds, each decided on its own,
 * and calls SetActive only when the state judged by activeInHierarchy differs.
 */
using UnityEngine;

public class RandomizeActivationAtStart : MonoBehaviour {
    public GameObject[] Props;

    private void Start() {
        if (Props.Length > 0) {
            foreach (var prop in Props) {
                if (prop != null) {
                    var rand = Random.Range(0, 2);

                    if (rand == 0 && prop.activeInHierarchy) prop.SetActive(false);
                    else if (rand == 1 && !prop.activeInHierarchy) prop.SetActive(true);
                }
            }
        }
    }

    // Update is called once per frame
    void Update() {

    }
}
