public interface IShooterSource
{
    IShooter Shooter { get; }
}
