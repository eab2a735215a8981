/*
 * Shows a hint effect and plays the button's animation when the player may end the turn and
 * nothing useful seems left to do. Update watches Controller.CanEndPlayerTurn and runs one check
 * when it turns true. The check looks at every friendly character: can it still move, or does it
 * still have shots and at least one hostile target with a firing solution? It also looks for any
 * card in hand whose base mana cost fits the current mana. The result is latched in NothingToDo,
 * which keeps the hint re-shown every frame until State.CurrentState becomes null.
 */
using System.Collections.Generic;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using UnityEngine;
using UnityEngine.UI;

public class EndTurnHint : SwitchBladeInitializableBehaviour
{
    [SwitchBladeInject]
    CombatSelectionController Controller;
    [SerializeField]
    GameObject GameObjectHintEffect;

    [SwitchBladeInject]
    ISwitchBladeObjectFactory<BasicShotAndVisGeneratorInfo, ISpecifiedFiringSolutionCalculator> ShotCalculatorFactory;
    [SwitchBladeInject]
    CombatState State;
    [SwitchBladeInject]
    ITargetablePlayers ValidTargets;

    bool NothingToDo;
    /// <summary>
    /// Holds last frame's CanEndPlayerTurn, so the costly scan runs once when it turns true and not
    /// on every frame.
    /// </summary>
    bool CanEndPlayerTurnToggle;

    Animation ButtonAnim;

    protected override void Initialized()
    {
        this.InjectFields();

        NothingToDo = false;
        CanEndPlayerTurnToggle = false;

        // The Animation must sit on this same GameObject, because HideEndTurnHint below already
        // uses it.
        ButtonAnim = this.GetComponent<Animation>();
        HideEndTurnHint();
    }



    void Update()
    {
        if (Controller.CanEndPlayerTurn)
        {
            // The check runs only on the rising edge, the first frame CanEndPlayerTurn is true
            // after being false.
            if (!CanEndPlayerTurnToggle) CheckIfThereIsNothingLeftToDo();
            CanEndPlayerTurnToggle = true;
        }
        else
        {
            CanEndPlayerTurnToggle = false;
            HideEndTurnHint();
        }

        // Once latched, the hint is shown again each frame. A null CurrentState clears the latch,
        // so the next check starts fresh.
        if (NothingToDo && State.CurrentState != null)
        {
            ShowEndTurnHint();
        }
        else
        {
            NothingToDo = false;
        }
    }

    void HideEndTurnHint()
    {
        GameObjectHintEffect.SetActive(false);
        // Animation.Stop leaves the scale where the animation left it, so it is reset by hand.
        transform.localScale = Vector3.one;
        ButtonAnim.Stop();
    }

    void ShowEndTurnHint()
    {
        GameObjectHintEffect.SetActive(true);
        ButtonAnim.Play();
    }

    void CheckIfThereIsNothingLeftToDo()
    {
        var nothingToDo = true;
        // The character scan runs only when nothing is latched yet. The hand check below runs
        // either way and can only clear NothingToDo, never set it.
        if (!NothingToDo && State.CurrentState != null)
        {
            // The pooled list must be released after use, whatever the scan finds.
            var list = SwitchBladeListPool<FriendlyCharacter>.Claim();
            State.ListFriendlyCharacters(list);
            foreach (var character in list)
            {
                if (CheckIfAnythingToDo(character))
                {
                    nothingToDo = false;
                    break;
                }
            }
            SwitchBladeListPool<FriendlyCharacter>.Release(list);
            NothingToDo = nothingToDo;
        }
        //check cards
        if (CheckIfHandHasAnythingToDo()) NothingToDo = false;
    }

    /// <summary>
    /// Returns true if the character can still move, or has shots left and at least one hostile
    /// target gives a firing solution. Firing solutions are worked out for every target even when
    /// no shots remain.
    /// </summary>
    bool CheckIfAnythingToDo(FriendlyCharacter character)
    {
        var ret = false;
        var state = State.StateForCharacter(character);
        //Can I move?
        if (state.Resources.RemainingMoves > 0 && !state.Resources.MovementIsDisabled) ret = true;

        //Can I shoot stuff?
        var shotContext = ShotCalculatorFactory.Create(new BasicShotAndVisGeneratorInfo(state.Info.BasicShot, new VisGeneratorInfo()));
        var targets = new List<IShotTarget>();
        State.ListHostileTargets(targets);
        var calRets = new List<IFiringSolution>();
        foreach (var target in targets)
        {
            var retCalc = shotContext.Calculate(target, character);
            // A null result means no firing solution exists against that target.
            if (retCalc != null) calRets.Add(retCalc);
        }
        if (state.Resources.RemainingShots > 0 && !state.Resources.ShootingIsDisabled && calRets.Count > 0) ret = true;

        return ret;
    }

    bool CheckIfHandHasAnythingToDo()
    {
        var currentMana = State.FriendlyState.CurrentMana;
        var slugs = State.FriendlyState.Deck.CardsInHand;

        foreach (var slug in slugs)
        {
            // With 3 mana and a hand costing 5 then 3, the second card returns true.
            if (slug.BaseManaCost <= currentMana) return true;
        }
        return false;
    }
}
