public interface IPointerFiringSolution
{
    IFiringSolution Solution { get; }
    PointerWorldTransform? WorldTransform { get; }
}
