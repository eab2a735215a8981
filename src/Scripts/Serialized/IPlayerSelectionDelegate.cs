public interface IPlayerSelectionDelegate
{
    void SelectPlayer();
}
