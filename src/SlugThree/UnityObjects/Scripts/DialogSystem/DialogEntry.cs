/*
 * Builds one on-screen dialog line. The nested Factory clones a prefab loaded from Resources,
 * fills its name and text fields from a DialogEntryInfo, adds a portrait container as the first
 * child, and has the character factory place the speaker at that container's mount point. When the
 * speaker is set to align right, the whole entry is mirrored horizontally and each Text child is
 * mirrored back and right-aligned so the text still reads normally. The component itself only
 * holds references to its name and dialog Text fields and its portrait prefab.
 */
using System;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Json;
using DALRARA.SwitchBlade.Util.Json.Tools;
using DALRARA.SwitchBlade.Util.Promise;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class DialogEntry : SwitchBladeInitializableBehaviour
{
	public class Factory : IFactory, ISwitchBladeObjectFactory<Transform, DialogEntry.DialogEntryInfo, DialogEntry>, IFactory<Transform, DialogEntry.DialogEntryInfo, DialogEntry>
	{
		private DialogEntry Prefab;
		private CanvasCharacterFactory CharacterFactory;

		public Factory(CanvasCharacterFactory characterFactory)
		{
			this.CharacterFactory = characterFactory;
			// The prefab is loaded once per factory and reused by every Create call.
			this.Prefab = Resources.Load<DialogEntry>("ProgrammerPrefabs/Dialog/DialogEntry");
		}

		public DialogEntry Create(Transform parent, DialogEntry.DialogEntryInfo info)
		{
			DialogEntry dialogEntry = UnityEngine.Object.Instantiate<DialogEntry>(this.Prefab);
			dialogEntry.transform.SetParent(parent, false);
			dialogEntry.CharacterName.text = info.Name;
			dialogEntry.Dialog.text = info.Dialog;
			DialogPortraitContainer dialogPortraitContainer = UnityEngine.Object.Instantiate<DialogPortraitContainer>(dialogEntry.PortraitContainerPrefab);
			dialogPortraitContainer.transform.SetParent(dialogEntry.transform, false);
			// Making the portrait the first sibling puts it ahead of the text in the entry's child
			// order.
			dialogPortraitContainer.transform.SetAsFirstSibling();
			if (info.CharacterInfo.Character.AlignRightInDialog)
			{
				// Negating x mirrors the entry so the portrait ends up on the other side; flipping
				// each Text again cancels that mirror for its glyphs.
				dialogEntry.transform.localScale = new Vector3(dialogEntry.transform.localScale.x * -1f, dialogEntry.transform.localScale.y, dialogEntry.transform.localScale.z);
				Text[] componentsInChildren = dialogEntry.GetComponentsInChildren<Text>();
				for (int i = 0; i < componentsInChildren.Length; i++)
				{
					Text text = componentsInChildren[i];
					text.transform.localScale = new Vector3(text.transform.localScale.x * -1f, text.transform.localScale.y, text.transform.localScale.z);
					text.alignment = TextAnchor.MiddleRight;
				}
			}
			this.CharacterFactory.Create(dialogPortraitContainer.CharacterMountPoint, info.CharacterInfo);
			return dialogEntry;
		}
	}

	public class DialogEntryInfo
	{
		public string Name;

		public string Dialog;

		public WorldSpineCharacterInfo CharacterInfo;
	}

	public Text CharacterName;

	public Text Dialog;

	public DialogPortraitContainer PortraitContainerPrefab;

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
}
