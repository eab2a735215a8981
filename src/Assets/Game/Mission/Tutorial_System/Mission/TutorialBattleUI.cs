using System.Collections.Generic;
using UnityEngine;

public class TutorialBattleUI : MonoBehaviour {
	public static TutorialBattleUI Instance;

	public List<string> disableSkillCards = new List<string>();
	public bool enableBasicShotVisualizer;

	void Awake () {
		Instance = this;
	}
}
