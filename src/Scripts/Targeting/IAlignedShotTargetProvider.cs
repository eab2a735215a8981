public interface IAlignedShotTargetProvider
{
    IShotTarget Target { get; }
    IActorAlignment Alignment { get; }
}
