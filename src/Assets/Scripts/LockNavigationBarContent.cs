/*
 * While active and enabled, asks the NavigationBar for a lock lens for each of campfire, arsenal
 * and store whose Hide flag is set, and finishes all of them on disable. The flags are read only
 * when the lenses are requested, so changes take effect on the next enable.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Lenses;
using System.Collections.Generic;

public class LockNavigationBarContent : SwitchBladeInitializableBehaviour
{
	[SwitchBladeInject]
	private NavigationBar NavigationBar;
	public bool HideCampfire;
	public bool HideArsenal;
	public bool HideStore;

	private List<ILens> Lenses = new List<ILens>();

	protected override void Initialized()
	{
		this.InjectFields();

		if (isActiveAndEnabled)
		{
			InitializedThenEnabled();
		}
	}

	protected override void InitializedThenEnabled()
	{
		// Finishing earlier lenses first keeps a repeated call from holding two locks for the same
		// item.
		CleanLenses();

		if (HideCampfire)
		{
			Lenses.Add(NavigationBar.RequestLockCampfireLens());
		}

		if (HideArsenal)
		{
			Lenses.Add(NavigationBar.RequestLockArsenalLens());
		}

		if (HideStore)
		{
			Lenses.Add(NavigationBar.RequestLockStoreLens());
		}
	}

	private void OnDisable()
	{
		CleanLenses();
	}

	private void CleanLenses()
	{
		foreach (var lens in Lenses)
		{
			lens.Finish();
		}

		Lenses.Clear();
	}
}
