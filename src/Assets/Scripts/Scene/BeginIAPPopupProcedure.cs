/*
 * Keeps the injected store object hidden after initialization and shows it when Show is called.
 */
using DALRARA.SwitchBlade;

public class BeginIAPPopupProcedure : SwitchBladeInitializableBehaviour
{
	[SwitchBladeInject]
	IAPStore IAPStore;

	protected override void Initialized()
	{
		this.InjectFields();
		IAPStore.gameObject.SetActive(false);
	}

	public void Show()
	{
		IAPStore.gameObject.SetActive(true);
	}
}
