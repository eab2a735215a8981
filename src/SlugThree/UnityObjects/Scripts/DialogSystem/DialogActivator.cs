/*
 * Gathers every IDialogFactory component on its own GameObject at initialization and pushes them
 * as one batch onto the injected DialogQueue. Activate returns a promise that resolves when the
 * last dialog in the batch is consumed; ActivateAndForget discards that promise.
 */
using System.Collections.Generic;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Promise;
using UnityEngine;

public class DialogActivator : SwitchBladeInitializableBehaviour
{
	[SwitchBladeInject]
	private DialogQueue Queue;
	private List<IDialogFactory> Dialogs = new List<IDialogFactory>();

	protected override void Initialized()
	{
		base.Initialized();
		this.InjectFields();
		base.GetComponents(this.Dialogs);
		if (base.isActiveAndEnabled)
		{
			this.InitializedThenEnabled();
		}
	}

	protected override void InitializedThenEnabled()
	{
		base.InitializedThenEnabled();
	}

	public IPromise Activate()
	{
		this.Initialize();
		return this.Queue.PushAll(this.Dialogs);
	}

	public void ActivateAndForget()
	{
		this.Initialize();
		this.Queue.PushAll(this.Dialogs);
	}
}
