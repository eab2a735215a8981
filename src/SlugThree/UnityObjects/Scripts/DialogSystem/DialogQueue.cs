/*
 * Shows dialogs one at a time. Pushed factories wait in a first-in, first-out list, and when
 * nothing is current the next factory builds its entry under Content. That entry stays until
 * ConsumeCurrent destroys everything under Content and resolves the current item's promise; the
 * next Update then starts the following dialog. The canvas is active only while an item is
 * current.
 */
using System.Collections.Generic;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Promise;
using UnityEngine;

public class DialogQueue : SwitchBladeInitializableBehaviour
{
	private class DialogItem
	{
		public Deferred Deferred;

		public IDialogFactory Factory;
	}

	public Transform Content;

	public Canvas Canvas;

	private List<DialogQueue.DialogItem> Pending = new List<DialogQueue.DialogItem>();

	private DialogQueue.DialogItem Current;

	protected override void Initialized()
	{
		base.Initialized();
		if (base.isActiveAndEnabled)
		{
			this.InitializedThenEnabled();
		}
	}

	protected override void InitializedThenEnabled()
	{
		base.InitializedThenEnabled();
	}

	private void Update()
	{
		this.UpdateQueue();
	}

	private void UpdateQueue()
	{
		if (this.Current == null && this.Pending.Count > 0)
		{
			DialogQueue.DialogItem dialogItem = this.Pending[0];
			this.Pending.RemoveAt(0);
			dialogItem.Factory.Create(this.Content);
			this.Current = dialogItem;
		}
		if (this.Canvas != null)
		{
			bool hasCurrent = this.Current != null;
			if (this.Canvas.gameObject.activeSelf != hasCurrent)
			{
				this.Canvas.gameObject.SetActive(hasCurrent);
			}
		}
	}

	public IPromise Push(IDialogFactory f)
	{
		Deferred deferred = new Deferred();
		this.Pending.Add(new DialogQueue.DialogItem
		{
			Deferred = deferred,
			Factory = f
		});
		// Running the queue at once lets a push onto an idle queue show without waiting for
		// Update.
		this.UpdateQueue();
		return deferred;
	}

	public IPromise PushAll(IList<IDialogFactory> factories)
	{
		Deferred deferred = new Deferred();
		for (int i = 0; i < factories.Count; i++)
		{
			this.Pending.Add(new DialogQueue.DialogItem
			{
				Deferred = ((i != factories.Count - 1) ? null : deferred),
				Factory = factories[i]
			});
		}
		// An empty batch adds nothing to the queue, so its promise is resolved here; otherwise
		// nothing would ever resolve it.
		if (factories.Count == 0)
		{
			deferred.Resolve();
		}
		this.UpdateQueue();
		return deferred;
	}

	public void ConsumeCurrent()
	{
		if (this.Content.childCount > 0)
		{
			// Walks from the end and removes every child under Content, not only the current
			// entry.
			for (int i = this.Content.childCount - 1; i >= 0; i--)
			{
				this.Content.GetChild(i).gameObject.GameplayDestroy();
			}
		}
		if (this.Current != null)
		{
			if (this.Current.Deferred != null)
			{
				this.Current.Deferred.Resolve();
			}
			this.Current = null;
		}
	}
}
