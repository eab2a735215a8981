/*
 * Leaves a trail of ice bricks behind a moving Rigidbody. Each physics step measures the travel
 * since the last brick; once it reaches BrickLength, a brick is placed across that gap and
 * measuring restarts from the current position.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

public class IceTrailGenerator : SwitchBladeBehaviour
{
    public GameObject IcePrefab;
    public float BrickWidth = 1f;
    public float BrickLength = 5f;
    public float OffsetY = -0.5f;

    private Rigidbody Body;
    private Vector3? LastPosition;

    [SwitchBladeInject]
    private SimplePrefabFactory Factory;

    // Use this for initialization
    void Start()
    {
        this.InjectFields();
        Body = GetComponent<Collider>().InjectResolveType<Rigidbody>();
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        // The first step only records a starting point.
        if (LastPosition != null)
        {
            var delta = Body.position - LastPosition.Value;

            if (delta.magnitude >= BrickLength)
            {
                SpawnBrick(delta.magnitude);
                LastPosition = Body.position;
            }
        }
        else
        {
            LastPosition = Body.position;
        }
    }

    private void SpawnBrick(float length)
    {
        var brick = Factory.InstantiateGameObject(IcePrefab);
        // The brick sits at the midpoint and is tipped so its local y runs along the travel, then
        // shifted by OffsetY and stretched to the distance: moving from z 0 to z 6 with
        // BrickLength 5 gives a brick at z 3 of length 6.
        var pos = Vector3.Lerp(Body.position, LastPosition.Value, 0.5f);

        brick.transform.position = pos;
        brick.transform.LookAt(Body.position);
        brick.transform.localRotation *= Quaternion.Euler(90f, 0f, 0f);
        brick.transform.position += new Vector3(0f, OffsetY, 0f);

        brick.transform.localScale = new Vector3(BrickWidth, length, 1f);
    }
}
