using UnityEngine;

//controls sideways camera pan during gameplay
public class PanCamera : MonoBehaviour
{
    public Vector3 moveAmount;
    public float tweenTime = 1f;
    
    int dir = 0;
    bool shouldMove = false;
    float timer = 0f;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void LateUpdate()
    {
        //if moving, translate object by delta during tween time
        //last timer modifies total distance to be traveled
        if (shouldMove && timer < tweenTime)
        {
            // Travel is moveAmount times summed frame times over tweenTime: four 0.3 s frames with
            // tweenTime 1 travel 1.2 × moveAmount.
            transform.position += (moveAmount * dir) * Time.deltaTime / tweenTime;
            timer += Time.deltaTime;
        }
        else if (shouldMove && timer >= tweenTime)
        {
            shouldMove = false;
            timer = 0;
        }

    }

    //called externally for movement start
    public void MoveCamera(int dir)
    {
        // dir multiplies moveAmount; a call mid-move keeps the running timer, so the new direction
        // gets only the remaining time.
        this.dir = dir;
        shouldMove = true;
    }
}
