public interface IBasicRecipePathCondition
{
}
