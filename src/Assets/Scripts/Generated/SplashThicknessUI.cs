using DALRARA.SwitchBlade;
using UnityEngine;

/// <summary>
/// Class for the rendering of splash zone thickness.
/// </summary>
public class SplashThicknessUI : SwitchBladeInitializableBehaviour {
    /// <summary>
    /// The game object to scale and position with
    /// our splash thickness.
    /// </summary>
    public GameObject ScaleAndPositionWithRadius;

    /// <summary>
    /// The flight path from which we will retrieve the start and
    /// end of our UI.
    /// </summary>
    /// <value>The flight path.</value>
    IFlightPathSource FlightPath;

    /// <summary>
    /// This object's data information.
    /// </summary>
    ISplashThicknessUIInfo Info;

    /// <summary>
    /// Initializes this instance by injecting our reference to the flight path from which we know the start and end
    /// of our UI.
    /// </summary>
    protected override void Initialized () {
        // Both sources are resolved once here and then read every frame.
        FlightPath = this.InjectResolveType<IFlightPathSource>();
        Info = this.InjectResolveType<ISplashThicknessUIInfo>();
    }

    /// <summary>
    /// Late update this instance by updating our ui.
    /// </summary>
    void LateUpdate() {
        if (FlightPath.Path != null) {
            if (Info.SplashThickness != null) {
                var path = FlightPath.Path.Value.Path;
                var start = path[0];
                var end = path[path.Length - 1];

                // Flattens the end to the start's height so the strip lies horizontally. For
                // example, start (0,0,0) and end (3,4,4) becomes (3,0,4), a length of 5.
                end.y = start.y;

                var dist = (end - path[0]).magnitude;
                var splashThickness = Info.SplashThickness.Value.Thickness;

                if (ScaleAndPositionWithRadius != null) {
                    // Anchored at the path start, it faces the flattened end. Z scale is set to
                    // the path length and X scale to the thickness, while Y is kept.
                    ScaleAndPositionWithRadius.transform.position = path[0];
                    ScaleAndPositionWithRadius.transform.rotation = Quaternion.LookRotation(end - start, Vector3.up);
                    ScaleAndPositionWithRadius.transform.localScale = new Vector3(
                        splashThickness,
                        ScaleAndPositionWithRadius.transform.localScale.y,
                        dist);
                    ScaleAndPositionWithRadius.SetActive(true);
                }
            } else if (ScaleAndPositionWithRadius != null) {
                // Hidden when either the path or the thickness is missing.
                ScaleAndPositionWithRadius.SetActive(false);
            }
        } else if (ScaleAndPositionWithRadius != null) {
            ScaleAndPositionWithRadius.SetActive(false);
        }
    }
}
