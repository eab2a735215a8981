using Zenject;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using UnityEngine;

/// <summary>
/// Class for the rendering of a player
/// node.
/// </summary>
public class PlayerTurnUINodeRenderer : SwitchBladeBehaviour {
    /// <summary>
    /// The player turn UI node on which we are operating.
    /// </summary>
    /// <value>The node.</value>
    [Inject]
    PlayerTurnUINode Node;

    /// <summary>
    /// The audio source on this object.
    /// </summary>
    AudioSource Audio;

    /// <summary>
    /// The animator.
    /// </summary>
    public Animator Animator;

    /// <summary>
    /// Start this instance by injecting our fields
    /// and finding our audio source.
    /// </summary>
    void Start () {
        // Injection must finish before Update reads Node. Unity runs Start before the first
        // Update.
        this.InjectFields();
        Audio = GetComponent<AudioSource>();
    }
	
	/// <summary>
    /// Update this instance. Run the
    /// animation on our node.
    /// </summary>
	void Update () {
		if (Animator != null) {
            // These parameter names must exist on the animator controller, or the values are not
            // applied.
            Animator.SetBool("IsSelected", Node.DataSource.IsExpanded);
            Animator.SetBool("IsAvailable", Node.DataSource.IsAvailable);
        }
    }

    /// <summary>
    /// Play the given audio clip as a one shot.
    /// </summary>
    public void PlayOneShot (AudioClip clip) {
        // Skipped without error when the object has no AudioSource or the node is unavailable, so
        // disabled nodes stay silent.
        if (Audio != null && Node.DataSource.IsAvailable) Audio.PlayOneShot(clip);
    }
}
