public interface ISceneTransitionProcedure
{
	void Proceed();
}
