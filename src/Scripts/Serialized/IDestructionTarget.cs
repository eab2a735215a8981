public interface IDestructionTarget
{
    bool TryDestroy();
}
