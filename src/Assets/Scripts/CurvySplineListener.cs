using System.Collections.Generic;
using FluffyUnderware.Curvy;

public interface CurvySplineListener : CurvyRefreshTarget
{
    IEnumerable<CurvySplineBase> ListeningToSplines { get; }
    bool DoStayAwakeOnStart { get; }
    bool DoRefreshOnChange { get; }
}
