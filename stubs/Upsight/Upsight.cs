// Stand-in for the Upsight SDK: plain; it never has placement content to show.
public static class Upsight
{
    public static void prefetchScope(string scope) { }

    public static bool hasContentForScope(string scope) { return false; }

    public static bool showScope(string scope) { return false; }
}
