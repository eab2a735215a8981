using UnityEngine;

public interface IDialogFactory
{
	GameObject Create(Transform param);
}
