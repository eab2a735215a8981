public interface IWGStoryPopulator
{
    void PopulateWorldGraph(StoryElementWrapper elementWrapper);
}
