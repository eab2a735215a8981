/*
 * Resets the persistent profile data through the shared persistent data manager on request.
 */
using DALRARA.SwitchBlade;

public class BeginResetProfileProcedure : SwitchBladeInitializableBehaviour
{
	protected override void Initialized()
	{
		this.InjectFields();
	}

	public void ResetProfile()
	{
		Initialize();
		PersistentDataManager.Instance.Reset();
	}
}
