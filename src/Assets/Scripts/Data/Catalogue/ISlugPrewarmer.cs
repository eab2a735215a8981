public interface ISlugPrewarmer
{
    void PrewarmSlug(Slug s);
}
