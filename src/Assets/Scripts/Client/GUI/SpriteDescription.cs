/*
 * Keeps an Image's sprite in step with an injected sprite description source. The check runs once
 * on initialization and then every frame.
 */
using DALRARA.SwitchBlade;
using UnityEngine;
using UnityEngine.UI;

public class SpriteDescription : SwitchBladeInitializableBehaviour {
	[SwitchBladeInject] private ISpriteDescriptionSource Description;
	[SerializeField] public Image Image;
	[SerializeField] public Sprite DefaultSprite;

    protected override void Initialized () {
        this.InjectFields ();
        Update ();
    }

    private void Update () {
        if (Description != null && Description.SpriteDescription != Image.sprite) {
			Image.sprite = Description.SpriteDescription;
			// A missing or destroyed source sprite falls back to DefaultSprite instead of leaving
			// the image empty.
			if(!Description.SpriteDescription && DefaultSprite != Image.sprite)
			{
				Image.sprite = DefaultSprite;
			}
        }
    }
}
