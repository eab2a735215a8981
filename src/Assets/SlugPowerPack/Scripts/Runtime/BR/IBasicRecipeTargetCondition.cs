public interface IBasicRecipeTargetCondition
{
	bool TargetIsValid(BasicRecipeConfirmedTarget target);
}
