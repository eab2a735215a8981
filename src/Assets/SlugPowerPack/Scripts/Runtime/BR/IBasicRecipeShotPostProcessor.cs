public interface IBasicRecipeShotPostProcessor
{
	void PostProcess(KinematicSpawnableShot shot);
}
