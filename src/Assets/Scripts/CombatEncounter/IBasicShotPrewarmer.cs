public interface IBasicShotPrewarmer
{
    void PrewarmBasicShot(BasicShotInfo info);
}
