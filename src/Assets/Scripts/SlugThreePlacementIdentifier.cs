public enum SlugThreePlacementIdentifier
{
	reward_video_btn_worldmap
}
