using UnityEngine;

public interface IBasicRecipeVisPostProcessor
{
	void PostProcess(GameObject visualizer);
}
