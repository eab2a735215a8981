/*
 * Loads the pending encounter's combat scene once, with the Loading flag blocking repeat calls. An
 * encounter must already be pending when LoadCombat is called, since its scene is read directly.
 */
using DALRARA.SwitchBlade;

public class FinishSelectingSlugsProcedure : SwitchBladeInitializableBehaviour
{
	[SwitchBladeInject]
	private PendingCombatEncounter Encounter;

	[SwitchBladeInject]
	private SlugThreeSceneManager Manager;

	bool Loading = false;

	protected override void Initialized()
	{
		this.InjectFields();
	}

	public void LoadCombat()
	{
		if (!Loading)
		{
			Loading = true;
			Initialize();
			Manager.LoadLevel(Encounter.PeekPendingEncounter().CombatScene.RuntimePath);
		}
	}
}
