public interface CurvyRefreshTarget
{
    bool Refresh(bool forceRefresh);
}
