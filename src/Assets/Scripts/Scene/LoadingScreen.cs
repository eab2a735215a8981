using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Lenses;
using DALRARA.SwitchBlade.Util.Lenses.Implementation;
using UnityEngine;

/// <summary>
/// Fades in while at least one lens exists and fades out once none remain. PercentLoaded is the
/// lowest value any lens reports.
/// </summary>
public class LoadingScreen : SwitchBladeInitializableBehaviour, ILoadingScreen
{
	public CanvasGroup screen;

	public float FadeDuration = .5f;

	private float Alpha;

	public bool IsDisplayingLoadScreen { get { return IsFullyVisible; } }
	public bool IsHidingLoadScreen { get { return IsFullyHidden; } }

	public float? PercentLoaded { get; private set; }

	private LensManager<LoadingScreenLens> LensManager = new LensManager<LoadingScreenLens>();

	private bool HasBeenActive = false;

	private bool IsFullyVisible = false;

	private bool IsFullyHidden = true;

	protected override void Initialized()
	{
		screen.gameObject.SetActive(false);
	}

	private void Update()
	{
		// Alpha change per second. With FadeDuration 0.5 this is 2, so a full fade takes half a
		// second of unscaled time.
		float alphaDelta = 1f / FadeDuration;
		float oldAlpha = Alpha;
		// We use unscaledTime b/c the load marker is handled during initialization
		float dt = Time.deltaTime > 0f ? Time.deltaTime / Time.timeScale : Time.unscaledDeltaTime;

		// Merge lens data
		float? percentLoaded = null;
		bool hasLenses = false;
		foreach (LoadingScreenLens l in LensManager.TypedLenses)
		{
			hasLenses = true;
			if (l.LoadedPercent.HasValue)
			{
				// The minimum is kept so progress follows the slowest loader. Lenses without a
				// value are skipped, and with none reporting PercentLoaded stays null.
				if (!percentLoaded.HasValue || percentLoaded.Value > l.LoadedPercent.Value)
				{
					percentLoaded = l.LoadedPercent.Value;
				}
			}
		}

		// Fade screen in or out, based on whether there are lenses.
		if (hasLenses)
		{
			Alpha = Mathf.Min(1f, Alpha + alphaDelta * dt);
			screen.alpha = Alpha;
		}
		else
		{
			Alpha = Mathf.Max(0f, Alpha - alphaDelta * dt);
			screen.alpha = Alpha;
		}

		// Update properties
		PercentLoaded = percentLoaded;
		// True only once alpha has held at the limit for a whole frame, so the frame that first
		// reaches 1 or 0 still reports false.
		IsFullyVisible = oldAlpha == Alpha && Alpha == 1f;
		IsFullyHidden = oldAlpha == Alpha && Alpha == 0f;

		// Only enable the screen if something is visible on it.
		if (screen.gameObject.activeSelf == IsFullyHidden)
		{
			// Deactivated only when fully hidden, so the frames of a fade-out still render.
			screen.gameObject.SetActive(!IsFullyHidden);
		}

		// Only render canvases when we cannot skip it
		if (!IsFullyHidden && !HasBeenActive)
		{
			// Never cleared, so canvases are force-updated only the first time the screen shows.
			HasBeenActive = true;
			Canvas.ForceUpdateCanvases();
		}
	}

	public void ForceFadeIn()
	{
		// If no lens exists, the next Update starts fading out again from here.
		Alpha = 1f;
		// No need to do more, we check transparency in update
	}

	public void ForceFadeOut()
	{
		// If a lens exists, the next Update starts fading back in from here.
		Alpha = 0f;
		// No need to do more, we check transparency in update
	}

	public LoadingScreenLens CreateLens()
	{
		return LensManager.CreateLens();
	}

	ILens ILoadingScreen.CreateLens()
	{
		return CreateLens();
	}
}

public class LoadingScreenLens: Lens
{
	public float? LoadedPercent;
}
