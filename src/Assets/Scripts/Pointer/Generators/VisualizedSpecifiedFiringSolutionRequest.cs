using System.Collections.Generic;

public struct VisualizedSpecifiedFiringSolutionRequest
{
    /// <summary>
    /// Potential Firing Targets
    /// 
    /// They should priortize this list first and fall back to the HorizontalOffsetRadius if needed
    /// </summary>
    public List<IShotTarget> PossibleTargets;

    /// <summary>
    /// The list is kept by reference, so later changes by the caller show through this request.
    /// </summary>
    public VisualizedSpecifiedFiringSolutionRequest(List<IShotTarget> possibleTargets, IShooter shooter)
    {
        PossibleTargets = possibleTargets;
        Shooter = shooter;
    }

    public IShooter Shooter;
}
