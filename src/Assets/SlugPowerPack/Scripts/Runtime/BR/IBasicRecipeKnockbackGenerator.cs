public interface IBasicRecipeKnockbackGenerator
{
	float CalculateKnockback();
}
