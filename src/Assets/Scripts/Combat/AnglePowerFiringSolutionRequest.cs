using System.Collections.Generic;
using UnityEngine;

public class AnglePowerFiringSolutionRequest
{
    public Vector3 Origin;
    public List<IShotTarget> Targets;
}
