/*
 * Each frame, copies the injected numerical description into the image's fill amount. Only Filled
 * images are changed.
 */
using DALRARA.SwitchBlade;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class FillDescription : SwitchBladeBehaviour
{
    [SerializeField] public Image image;
    [Inject] private INumericalDescriptionSource Description;

    private void Start()
    {
        this.InjectFields();
    }

    private void Update()
    {
        if (image != null)
            if (image.type == Image.Type.Filled)
                if (image.fillAmount != Description.NumericalDescription)
                    image.fillAmount = Description.NumericalDescription;
    }
}
