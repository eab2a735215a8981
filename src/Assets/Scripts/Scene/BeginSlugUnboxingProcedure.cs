/*
 * Drives the unbox button, which is disabled when the inventory holds no unidentified slugs. On
 * click it either toggles unbox mode or, if none are left, forces unbox mode off and disables the
 * button.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.LocalizationTools;
using UnityEngine.UI;

public class BeginSlugUnboxingProcedure : SwitchBladeInitializableBehaviour
{
	[SwitchBladeInject]
	private SelectionToggleManager SelectionToggleManager;

	[SwitchBladeInject]
	private PlayerInventory PlayerInventory;

	[SwitchBladeInject]
	private LocalizationService LocalizationService;

	protected override void Initialized()
	{
		this.InjectFields();

		//Check if the unbox button should be interactable
		if (PlayerInventory.NumberOfUnidentifiedSlugs() == 0)
		{
			this.GetComponent<Button>().interactable = false;
		}
	}

	public void ShowBoxedSlugs()
	{
		if (PlayerInventory.NumberOfUnidentifiedSlugs() > 0)
		{
			SelectionToggleManager.UnboxModeToggle();
		}
		else
		{
			SelectionToggleManager.ChangeUnboxMode(false);
			this.GetComponent<Button>().interactable = false;
		}
	}
}
