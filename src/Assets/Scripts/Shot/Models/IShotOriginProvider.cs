public interface IShotOriginProvider
{
    IShotTarget Origin { get; }
}
