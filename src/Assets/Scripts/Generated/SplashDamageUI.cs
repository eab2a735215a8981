using DALRARA.SwitchBlade;
using UnityEngine;

/// <summary>
/// A component that tracks the opening for
/// the targeting UI.
/// </summary>
public class SplashDamageUI : SwitchBladeInitializableBehaviour {
    /// <summary>
    /// The game object to scale with the radius of our currently shown targeting reticule, if any.
    /// </summary>
    public GameObject ScaleWithRadius;

    /// <summary>
    /// This object's info.
    /// </summary>
    ISplashDamageUIInfo Info;

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    protected override void Initialized () {
        // Positions immediately so the first rendered frame is not at the origin.
        Info = this.InjectResolveType<ISplashDamageUIInfo>();
        UpdatePosition();
    }

    /// <summary>
    /// Late update this instance by updating our position.
    /// </summary>
    void LateUpdate () {
        // Runs in LateUpdate so it picks up targeting data changed during Update.
        UpdatePosition();
    }

    void UpdatePosition () {
        if (Info.SplashDamageUIInfo != null) {
            transform.position = Info.SplashDamageUIInfo.Value.Origin;
            if (ScaleWithRadius != null) {
                // Doubles the radius into a diameter, keeping Y. For example, radius 1.5 gives X
                // and Z scale 3.
                var requiredScale = Info.SplashDamageUIInfo.Value.Radius * 2f;
                ScaleWithRadius.transform.localScale = new Vector3(
                    requiredScale,
                    ScaleWithRadius.transform.localScale.y,
                    requiredScale);
                ScaleWithRadius.SetActive(true);
            }
        } else if (ScaleWithRadius != null) {
            // Hidden whenever there is no splash data, so stale geometry does not linger.
            ScaleWithRadius.SetActive(false);
        }
    }
}
