/*
 * Shows a button for a prefetched market placement once content is available. On initialize and
 * enable, it takes the placement id from an optional provider, hides the button, prefetches
 * content and starts polling. Update polls every pollAdAvailabilityTime seconds, then fades the
 * button in through fadeGroup. ShowPlacement works only once the button is shown; it mutes music
 * until the placement's promise settles and then deactivates the button. Without a provider or a
 * button, the GameObject is deactivated and the state stays Deactivated.
 */
using DALRARA.SwitchBlade;
using UnityEngine;
using UnityEngine.UI;

public class SlugThreeMarketPlacementButton : SwitchBladeInitializableBehaviour
{
	[SwitchBladeInjectOptional]
	private IPlacementIdProvider PlacementIdProvider;
	[SwitchBladeInjectOptional]
	private SlugThreeAdGuard AdGuard;
	[SwitchBladeInject]
	private SlugThreeMarketService Service;
	[SwitchBladeInject]
	private AudioMuteHandler MuteHandler;

	[SerializeField]
	private float pollAdAvailabilityTime = 0.5f;

	[SerializeField]
	private Button button;

	[SerializeField]
	private CanvasGroup fadeGroup;

	[SerializeField]
	private float fadeInTime = 0.5f;

	private string placementId;

	private float timerPollAdAvailability;
	private float fadeVelocity;

	private ButtonState buttonState;

	protected override void Initialized()
	{
		base.Initialized();
		this.InjectFields();

		if (isActiveAndEnabled)
		{
			InitializedThenEnabled();
		}
	}

	protected override void InitializedThenEnabled()
	{
		base.InitializedThenEnabled();

		// The provider is optional; without it there is no placement to show.
		if (PlacementIdProvider == null)
		{
			placementId = null;
			gameObject.SetActive(false);
		}
		else
		{
			placementId = PlacementIdProvider.PlacementId;
		}

		if (button == null)
		{
			Debug.LogWarning("No Button reference supplied for the Placement Button!");
			gameObject.SetActive(false);
		}
		else
		{
			button.gameObject.SetActive(false);
		}

		if (placementId != null && button != null)
		{
			Service.PrefetchPlacementContent(placementId);
			buttonState = ButtonState.PollingForAvailability;
			button.gameObject.SetActive(false);
		}
		else
		{
			buttonState = ButtonState.Deactivated;
		}
	}

	public void ShowPlacement()
	{
		// Ignored unless the button is visible (FadingIn or FadeComplete), so presses during
		// polling or after a show do nothing.
		if (placementId != null && button != null && CanPressButton())
		{
			var muteLens = MuteHandler.RequestMuteMusicOverride();
			var promise = Service.ShowPrefetchedPlacement(placementId);
			// Always releases the mute lens whether the placement succeeds or fails.
			promise.Always(muteLens.Finish);

			button.gameObject.SetActive(false);
			// Nothing here returns the state to polling, so after one show the button stays hidden
			// until InitializedThenEnabled runs again.
			buttonState = ButtonState.Deactivated;
		}
	}

	private bool CanPressButton()
	{
		return buttonState == ButtonState.FadingIn ||
		       buttonState == ButtonState.FadeComplete;
	}

	private void Update()
	{
		if (button != null && placementId != null)
{
			if (buttonState == ButtonState.PollingForAvailability)
			{
				timerPollAdAvailability += Time.deltaTime;

				// Poll the service for ad availability every now and then
				if (timerPollAdAvailability > pollAdAvailabilityTime)
				{
					TryShowButton();
					timerPollAdAvailability = 0f;
				}
			}
			else if (buttonState == ButtonState.FadingIn)
			{
				// SmoothDamp eases alpha toward 1 over roughly fadeInTime but only approaches 1,
				// hence the 0.95 cutoff that snaps it to 1.
				fadeGroup.alpha = Mathf.SmoothDamp(fadeGroup.alpha, 1f, ref fadeVelocity, fadeInTime);

				if (fadeGroup.alpha >= 0.95f)
				{
					fadeGroup.alpha = 1f;
					buttonState = ButtonState.FadeComplete;
				}
			}
		}
	}

	private void TryShowButton()
	{
		if (Service.HasAvailablePlacementContent(placementId) &&
		    (AdGuard == null || AdGuard.CanShowAd(placementId)))
		{
			button.gameObject.SetActive(true);

			// Without a fade group, the button is fully shown at once and can be pressed
			// immediately.
			if (fadeGroup != null)
			{
				buttonState = ButtonState.FadingIn;
				fadeVelocity = 0f;
				fadeGroup.alpha = 0f;
			}
			else
			{
				buttonState = ButtonState.FadeComplete;
			}
		}
	}

	private enum ButtonState
	{
		Deactivated,
		PollingForAvailability,
		FadingIn,
		FadeComplete
	}
}
