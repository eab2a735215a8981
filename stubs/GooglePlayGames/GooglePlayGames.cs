// Stand-in for the Google Play Games plugin: the game imports the namespace and uses nothing from it.
namespace GooglePlayGames
{
    internal class GooglePlayGamesPlaceholder { }
}
