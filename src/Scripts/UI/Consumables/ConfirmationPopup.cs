/*
 * Confirmation dialog built by its nested Factory from a ConfirmationPopupInfo. The Factory loads
 * the prefab from Resources, instantiates it, and copies the message, callback, cancel visibility
 * and any button-label overrides onto the instance. Accepting runs the callback, if one is set,
 * and then destroys the popup; closing just destroys it.
 */
using System;
using DALRARA.SwitchBlade;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class ConfirmationPopup : SwitchBladeInitializableBehaviour
{
    public Text TextMessage;
    public Action Action;
    public Button ButtonOk;
    public Button ButtonCancel;

    protected override void Initialized()
    {
        this.InjectFields();
    }

    public void Accept()
    {
        if (Action != null)
        {
            Action();
        }

        Close();
    }
	
	public void Close()
    {
        Destroy(gameObject);
    }

    public class Factory : IFactory<ConfirmationPopupInfo, ConfirmationPopup>, ISwitchBladeObjectFactory<ConfirmationPopupInfo, ConfirmationPopup>
    {
        public ConfirmationPopup Create(ConfirmationPopupInfo param)
        {
            var prefab = Resources.Load<ConfirmationPopup>("ProgrammerPrefabs/Store/ConfirmationPopup");
            var instance = GameObject.Instantiate(prefab);

            instance.Action = param.Action;

            instance.TextMessage.text = param.Message;

            // Cancel is shown only when the info allows it.
            instance.ButtonCancel.gameObject.SetActive(param.AllowCancel);

            // An empty override keeps the label from the prefab.
            if (param.TextOKOverride != string.Empty)
            {
                instance.ButtonOk.GetComponentInChildren<Text>().text = param.TextOKOverride;
            }

            if (param.TextCancelOverride != string.Empty)
            {
                instance.ButtonCancel.GetComponentInChildren<Text>().text = param.TextCancelOverride;
            }

            return instance;
        }
    }
}
