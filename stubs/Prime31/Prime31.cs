// Stand-in for the Prime31 plugins: the game imports the namespace and uses nothing from it.
namespace Prime31
{
    internal class Prime31Placeholder { }
}
