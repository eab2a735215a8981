/*
 * A power slot in the slug popup. It either reveals a power's portrait and mana cost or shows a
 * secret placeholder, and it can open the power's detail popup.
 */
using UnityEngine;
using DALRARA.SwitchBlade;
using UnityEngine.UI;

public class SlugPowerSlot : SwitchBladeInitializableBehaviour
{
    [SerializeField]
    GameObject InfoObject;

    [SerializeField]
    GameObject SecretObject;

    [SerializeField]
    Image SecretImage;

    [SwitchBladeInject] private ISwitchBladeObjectFactory<SlugPower, SlugPowerInfoDisplay> InfoDisplayFactory;

    SlugPower Power;

    protected override void Initialized()
    {
        this.InjectFields();
    }

    public void Show(SlugPower power)
    {
        Power = power;
        SlugSkillElement skill = InfoObject.GetComponent<SlugSkillElement>();
        skill.SkillImage.sprite = power.Portrait;
        skill.ManaAmount.text = power.BaseManaCost.ToString();

        InfoObject.SetActive(true);
        SecretObject.SetActive(false);
    }
    public void Hide(bool showImage = true)
    {
        InfoObject.SetActive(false);
        SecretObject.SetActive(true);
        // showImage false hides the secret image as well, leaving the slot blank.
        SecretImage.gameObject.SetActive(showImage);
    }

    public void ShowSkillPopup()
    {
        Initialize();
        // A slot that has never been given a power has no Power, so no popup opens.
        if (Power != null)
        {
            InfoDisplayFactory.Create(Power);
        }
    }
}
