public interface ISlugUIElement
{
    SlugObject SlugInstance { get; }
}
