public interface ISpecialMoveHUDInfo
{
    bool CanHighlightSpecialMove(SlugPower power);
}
