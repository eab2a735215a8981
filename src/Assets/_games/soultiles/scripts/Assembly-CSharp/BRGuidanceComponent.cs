/*
 * Builds the list of guidance systems from the injected shot mappers and path generators. Each
 * mapper is paired with the same shared PathGenerators list, which is not copied, so every mapper
 * can use every generator. An empty mapper list gives an empty Systems list; missing mappers or
 * generators are only logged as warnings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.Video;
using Zenject;
using DALRARA.SwitchBlade;

using Random = UnityEngine.Random;

public class BRGuidanceComponent : SwitchBladeInitializableBehaviour
{
    [SwitchBladeInject]
    private List<IBasicRecipeShotMapper> ShotMappers;

    [SwitchBladeInject]
    private List<IBasicRecipePathGenerator> PathGenerators;

    private IList<KeyValuePair<IBasicRecipeShotMapper, IList<IBasicRecipePathGenerator>>> Systems;

    /// <summary>
    /// Calls Initialize before returning, so Systems has been built by Initialized even when the
    /// property is read early.
    /// </summary>
    public IList<KeyValuePair<IBasicRecipeShotMapper, IList<IBasicRecipePathGenerator>>> GuidanceSystems
    {
        get
        {
            Initialize();
            return Systems;
        }
    }

    protected override void Initialized()
    {
        this.InjectFields();
        if (ShotMappers.Count == 0)
            Debug.LogWarning(string.Format("BRGuidanceComponent '{0}' does not contain any IBasicRecipeShotMappers!", name));

        if (PathGenerators.Count == 0)
            Debug.LogWarning(string.Format("BRGuidanceComponent '{0}' does not contain any IBasicRecipePathGenerators!", name));

        // One pair per shot mapper, in injection order; all pairs hold the same generator list
        // instance.
        Systems = (from o in ShotMappers
                   select new KeyValuePair<IBasicRecipeShotMapper, IList<IBasicRecipePathGenerator>>(o, PathGenerators)).ToList();
    }
}
