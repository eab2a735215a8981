/// <summary>
/// Pointer result: hit transform, plus a solution only for valid terrain.
/// </summary>
internal class KinematicPointerFiringSolution : IPointerFiringSolution
{
    public IFiringSolution Solution { get; set; }
    public PointerWorldTransform? WorldTransform { get; set; }
}
