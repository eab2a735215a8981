/*
 * Mutable value type that carries a BasicShotInfo and a VisGeneratorInfo together as one argument.
 */
using UnityEngine;

public struct BasicShotAndVisGeneratorInfo
{
    public BasicShotAndVisGeneratorInfo(BasicShotInfo basicShotInfo, VisGeneratorInfo visGeneratorInfo)
    {
        BasicShotInfo = basicShotInfo;
        VisGeneratorInfo = visGeneratorInfo;
    }
    public BasicShotInfo BasicShotInfo;
    public VisGeneratorInfo VisGeneratorInfo;
}
