public interface IShot
{
}
