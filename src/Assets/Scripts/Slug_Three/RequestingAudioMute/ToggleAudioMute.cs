/*
 * Button handler and icon for one mute channel: IsForMusic picks whether ToggleMute toggles music
 * or sound effects on the injected AudioMuteHandler, and LateUpdate shows MutedSprite or
 * UnmutedSprite from that channel's player-muted flag.
 */
using DALRARA.SwitchBlade;
using UnityEngine;
using UnityEngine.UI;

public class ToggleAudioMute : SwitchBladeInitializableBehaviour {

    [SwitchBladeInject]
    AudioMuteHandler MuteHandler;

    public Image MuteImage;
    public Sprite MutedSprite;
    public Sprite UnmutedSprite;
    public bool IsForMusic;

    protected override void Initialized() {
        this.InjectFields();
    }

    public void ToggleMute() {
        if (IsForMusic) {
            MuteHandler.ToggleMuteMusic();
        }
        else {
            MuteHandler.ToggleMuteSFX();
        }
    }
    
    /// <summary>
    /// The state is read every frame, not only on toggle, so the icon follows the handler whatever
    /// changed it.
    /// </summary>
    private void LateUpdate() {
        if (MuteImage != null) {
            bool mutedState;
            if (IsForMusic) {
                mutedState = MuteHandler.PlayerMutedMusic;
            } else {
                mutedState = MuteHandler.PlayerMutedSFX;
            }

            MuteImage.sprite = mutedState ? MutedSprite : UnmutedSprite;
        }
    }
}
