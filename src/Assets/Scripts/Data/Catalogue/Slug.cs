/*
 * Slug is an asset type whose nested ModelFactory builds and pools the models shown for each slug.
 * Each Slug gets its own PoolingService, made on first use. Each model is built from a prefab that
 * is loaded once per Slug and then cached. Create claims a model from that slug's pool under a
 * given Transform, while PrewarmSlug asks the pool to warm one instance. Both calls hand the pool
 * CreateModel as the way to build a fresh instance.
 */
using System.Collections.Generic;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using DALRARA.SwitchBlade.Util.SceneInfo;
using UnityEngine;
using Zenject;

[CreateAssetMenu(menuName = "Slug Three/Slug")]
public class Slug : ScriptableObject
{
    public class ModelFactory:ISlugPrewarmer, IFactory<Slug, Transform, GameObject>, ISwitchBladeObjectFactory<Slug, Transform, GameObject>
    {
        private Dictionary<Slug, GameObject> PrefabDict = new Dictionary<Slug, GameObject>();
        private Dictionary<Slug, PoolingService> PoolDict = new Dictionary<Slug, PoolingService>();

        private SimplePrefabFactory PrefabFactory;
        private SlugInfoDatabase Database;
        private ISwitchBladeObjectFactory<PoolingService> PoolFactory;

        private GameObject Prefab;

        public ModelFactory(SimplePrefabFactory factory, SlugInfoDatabase database, ISwitchBladeObjectFactory<PoolingService> poolFactory)
        {
            PrefabFactory = factory;
            Database = database;
            PoolFactory = poolFactory;
        }

        public GameObject Create(Slug m, Transform t)
        {
            // Passes t as the new parent and t.position as the new position, with CreateModel as
            // the builder for a fresh model.
            return GetService(m).Claim(()=>CreateModel(m), newParent: t, newPosition: t.position);
        }

        public void PrewarmSlug(Slug s)
        {
            GetService(s).Warm(()=>CreateModel(s), 1);
        }

        /// <summary>
        /// Creates at most one pool per Slug; later calls for the same Slug return the stored pool.
        /// </summary>
        private PoolingService GetService(Slug s)
        {
            PoolingService service;

            if (PoolDict.TryGetValue(s, out service))
            {
                return service;
            }

            service = PoolFactory.Create();
            PoolDict.Add(s, service);

            return service;
        }

        /// <summary>
        /// Every freshly built model has an AlignToVelocity component added before it is returned
        /// to the pool.
        /// </summary>
        private GameObject CreateModel(Slug s)
        {
            var prefab = LoadPrefab(s);
            var slug = PrefabFactory.InstantiateGameObject(prefab);
            slug.AddComponent<AlignToVelocity>();
            return slug;
        }

        private GameObject LoadPrefab(Slug s)
        {
            GameObject prefab;

            if (PrefabDict.TryGetValue(s, out prefab))
            {
                return prefab;
            }

            // Looks up a Resources prefab named after the asset, e.g. a Slug asset called X loads
            // SlugModelPrefabs/X; if none exists, the prefab named after the database's
            // DefaultFallback is used instead.
            prefab = Resources.Load<GameObject>("SlugModelPrefabs/" + s.name);

            if (prefab == null)
            {
                prefab = Resources.Load<GameObject>("SlugModelPrefabs/" +
                                                    Database.DefaultFallback.name);
            }

            // The fallback is cached under the requested Slug, so the failed lookup is not
            // repeated on later calls.
            PrefabDict.Add(s, prefab);

            return prefab;
        }
    }
}
