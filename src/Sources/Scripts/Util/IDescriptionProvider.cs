namespace DALRARA.SwitchBlade.Util
{
	public interface IDescriptionProvider
	{
		void RegisterObservable<T>(IObservable<T> observable, string identifier = null);
		IObservable<T> GetObservable<T>(string identifier = null);
	}
}
