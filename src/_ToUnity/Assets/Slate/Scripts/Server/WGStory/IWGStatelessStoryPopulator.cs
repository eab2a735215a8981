public interface IWGStatelessStoryPopulator
{
    void PopulateWorldGraph();
}
