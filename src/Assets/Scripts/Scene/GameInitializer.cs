/*
 * Runs one-time game setup the first time any instance awakens, guarded by a static flag shared
 * across all instances, then destroys its own object.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.UpsightServiceUtils;
using UnityEngine;

public class GameInitializer : MonoBehaviour
{
	static bool HasInitialized = false;

	private void Awake()
	{
		if (!HasInitialized)
		{
			HasInitialized = true;
			this.InjectResolveType<DebugLoggingService>(true, null); // initialize logging.
			Application.targetFrameRate = 60;
			Input.multiTouchEnabled = false;

			// Create silence object
			GameObject silence = new GameObject("Silence");
			SoundtrackOverride soundtrack = silence.AddComponent<SoundtrackOverride>();
			soundtrack.Priority = int.MinValue;
			DontDestroyOnLoad(silence);
			silence.InitializeChildren();

			this.InjectResolveType<AudioMuteHandler>(false, null);

			UpsightService upsightService = this.InjectResolveType<UpsightService>(true, null);
			// The resolve may yield null, in which case service initialization and push
			// registration are skipped.
			if (upsightService != null)
			{
				upsightService.Initialize();
				upsightService.RegisterForPushNotifications();
			}
		}
		// Runs on every Awake, so initializer objects in later scenes remove themselves after the
		// first setup.
		Destroy(gameObject);
	}
}
