/*
 * Exposes the player's coin balance as a description source: after injection it wraps the current
 * balance in a ValueDescription, pushes the latest balance into it every frame, and hands it out
 * through accessors that call Initialize first.
 */
using UnityEngine;
using DALRARA.SwitchBlade;

/// <summary>
/// Provides hooks for describing the coin balance.
/// </summary>
public class DescribeCoins : SwitchBladeInitializableBehaviour, IPropertySource<IDescriptionSource>
{
    [SwitchBladeInject] private PlayerInventory Inventory;
    ValueDescription<int> CoinDescriber;

    protected override void Initialized()
    {
        this.InjectFields();

        CoinDescriber = new ValueDescription<int>(Inventory.CoinBalance, null);
    }

    void Update()
    {
        CoinDescriber.Update(Inventory.CoinBalance);
    }

    public bool TryGetProperty(out IDescriptionSource result)
    {
        Initialize();
        result = Property;
        // Returns false only when the describer is still null after initialization.
        return result != null;
    }

    public IDescriptionSource Property
    {
        get
        {
            Initialize(); return CoinDescriber;
        }
    }
}
