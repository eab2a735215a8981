public interface ISpecialMoveDelegate
{
    IPendingPointerDragSelection TryHighlightSpecialMove(SlugPower power);
}
