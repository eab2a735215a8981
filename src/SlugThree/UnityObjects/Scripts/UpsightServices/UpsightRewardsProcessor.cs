/*
 * Handles rewards reported by the Upsight service. A positive quantity of a reward named coins,
 * matched in any letter case, is added to the player's coin balance, and every reward of any kind
 * resets the ad guard's timer.
 */
using System;
using UnityEngine;

public class UpsightRewardsProcessor : DALRARA.SwitchBlade.UpsightServiceUtils.IUpsightRewardsProcessor
{
    private PlayerInventory PlayerInventory;
    private SlugThreeAdGuard AdGuard;

    public UpsightRewardsProcessor(PlayerInventory inventory, SlugThreeAdGuard adGuard)
    {
        PlayerInventory = inventory;
        AdGuard = adGuard;
    }

    public void ProcessReward(string reward, int quantity)
    {
        Debug.LogFormat("Processing reward: {0} quantity: {1}", reward, quantity);
        if (reward.ToLower().CompareTo("coins") == 0 && quantity > 0)
        {
            PlayerInventory.ModifyCoinBalance(quantity);
        }
        AdGuard.ResetAdTimer();
    }
}
