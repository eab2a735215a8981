/*
 * Zenject installer that binds a List of every IActionResponder component on the same GameObject,
 * so listeners there can inject all of them as one list.
 */
using DALRARA.SwitchBlade;
using UnityEngine;
using System.Collections.Generic;
using Zenject;
public class ActionResponderSystemInstaller : Installer
{
	public override void InstallBindings()
	{
		Container.Bind<List<IActionResponder>>().ToComponentsInSameObject<IActionResponder>();
	}
}
