using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using UnityEngine;
using UnityEngine.UI;


public class ManaSwitch : MonoBehaviour
{
		private Image manaDrop;

		// Use this for initialization
		void Start ()
		{
				if (this.transform.childCount > 0) {
						// Index 1 takes the second Image found, searching this object before its
						// children. With fewer than two Images this throws.
						manaDrop = this.GetComponentsInChildren<Image> () [1];
				}

		}
	
		// Update is called once per frame
		void Update ()
		{
		
		}

		public void SwitchMana (bool full)
		{
				// Without children manaDrop stays null, and switching does nothing.
				if (manaDrop != null) {
						manaDrop.gameObject.SetActive (full);
				}
		}
}
