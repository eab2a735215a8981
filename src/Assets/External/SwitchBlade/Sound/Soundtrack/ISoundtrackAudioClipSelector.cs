public interface ISoundtrackAudioClipSelector {
    SoundtrackInfo NextClip();
    void Finish();
}
