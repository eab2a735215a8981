public interface ISceneHistoryAppender
{
	void TryAppendHistory();
}
