public interface IShotResultDelegate
{
    void ApplyShotResult(ShotResult result);
}
