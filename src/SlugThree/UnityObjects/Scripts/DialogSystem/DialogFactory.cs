/*
 * Builds one localized dialog entry on request. It pairs the assigned SpineCharacter with a
 * localization key, looks up the character's display name and the dialog text in separate
 * localization categories, and passes both to the injected DialogEntry.Factory under the given
 * parent. It is the IDialogFactory that DialogActivator gathers and DialogQueue calls when the
 * entry's turn comes.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Events;
using DALRARA.SwitchBlade.Events.Tools;
using DALRARA.SwitchBlade.LocalizationTools;
using DALRARA.SwitchBlade.Util.Json;
using DALRARA.SwitchBlade.Util.Json.Tools;
using DALRARA.SwitchBlade.Util.Promise;
using UnityEngine;
using Zenject;

public class DialogFactory : SwitchBladeInitializableBehaviour, IDialogFactory, IFactory<Transform, GameObject>, IFactory, ISwitchBladeObjectFactory<Transform, GameObject>
{
	public SpineCharacter Character;

	public string LocalizedStringId;

	[SwitchBladeInject]
	private LocalizationService LocalizationService;

	[SwitchBladeInject]
	private DialogEntry.Factory EntryFactory;

	[SwitchBladeInjectOptional]
	private IDefaultConversationCharacterProvider DefaultCharacter;

	protected override void Initialized()
	{
		base.Initialized();
		this.InjectFields();
		if (base.isActiveAndEnabled)
		{
			this.InitializedThenEnabled();
		}
	}

	protected override void InitializedThenEnabled()
	{
		base.InitializedThenEnabled();
	}

	public GameObject Create(Transform param)
	{
		// Create relies on the injected localization service and entry factory, so initialization
		// runs first.
		this.Initialize();
		WorldSpineCharacterInfo worldSpineCharacterInfo = new WorldSpineCharacterInfo(this.Character, false);
		// With no character assigned, the optional default provider's info replaces the whole
		// character info.
		if (worldSpineCharacterInfo.Character == null && this.DefaultCharacter != null)
		{
			worldSpineCharacterInfo = this.DefaultCharacter.DefaultConversationCharacterInfo;
		}
		// The character asset's name is used as the localization key for the shown name.
		string localizedName = this.LocalizationService.GetLocalizedString(worldSpineCharacterInfo.Character.name, LocalizedTextCategory.character_names.ToString());
		string localizedDialog = this.LocalizationService.GetLocalizedString(this.LocalizedStringId, LocalizedTextCategory.dialogue.ToString());
		return this.EntryFactory.Create(param, new DialogEntry.DialogEntryInfo
		{
			CharacterInfo = worldSpineCharacterInfo,
			Dialog = localizedDialog,
			Name = localizedName
		}).gameObject;
	}
}
