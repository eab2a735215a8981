public interface IFiringSolution
{
    void Execute(FireInstructions instructions);
}
