using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.Video;
using Zenject;
using DALRARA.SwitchBlade;

using Random = UnityEngine.Random;

public class BRLobPathGenerator : SwitchBladeInitializableBehaviour, IEffectiveRadiusSource, IBasicRecipePathGenerator
{
    private int Mask
    {
        get
        {
            return 1;
        }
    }

    [Range(0f, 80f)]
    public float InclineDegrees = 45f;
    public float MaxRadius;

    [SwitchBladeInject]
    private CombatConstants Constants;

    protected override void Initialized()
    {
        this.InjectFields();
    }

    public float? EffectiveRadius
    {
        get
        {
            if (MaxRadius > 0)
                return MaxRadius;

            return null;
        }
    }

    public static void ApproximatePath(
        List<Vector3> result,
        Vector3 StartPosition,
        Vector3 Velocity,
        float Duration,
        Vector3 gravity,
        float deltaTime)
    {
        if (result != null)
        {
            result.Clear();
        }
        Vector3 previousPoint = StartPosition;
        float elapsedTime = 0;

        if (result != null)
            result.Add(previousPoint);

        while (elapsedTime < Duration)
        {
            elapsedTime = Mathf.Min(Duration, elapsedTime + deltaTime);
            var point = StartPosition + Velocity * elapsedTime + 0.5f * gravity * elapsedTime * elapsedTime;

            if (result != null)
                result.Add(point);

            previousPoint = point;
        }
    }

    public static RaycastHit[] FiringRequestToRaycasts(PointerFiringSolutionRequest request)
    {
        var ray = Camera.main.ScreenPointToRay(request.ScreenPosition.Value);
        var hits = Physics.RaycastAll(ray, float.MaxValue, int.MaxValue);

        // sort by min distance
        Array.Sort(hits, (RaycastHit r1, RaycastHit r2) => r1.distance.CompareTo(r2.distance));
        return hits;
    }
}
