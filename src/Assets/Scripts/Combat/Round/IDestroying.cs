public interface IDestroying
{
    bool Destroying { get; }
}
