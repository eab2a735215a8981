/*
 * Decides which of three art objects a clickable map node shows, based on whether its waypoint is
 * walkable and on any material lenses, and passes clicks on to a selection delegate. The nested
 * factory clones a prefab loaded from Resources and sets the waypoint id before it initializes the
 * children. Initialized injects fields and then refreshes the art once. After that, Update
 * refreshes it every frame, and OnNodeArtChanged fires only after the first Update.
 */
using System;
using System.Linq;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.AnimParameters;
using DALRARA.SwitchBlade.Util.Lenses;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using Zenject;

public class WorldGraphNode : SwitchBladeInitializableBehaviour, IPointerClickHandler, IWaypointProvider
{
	public class Factory : IFactory<string, Vector3, WorldGraphNode>, ISwitchBladeObjectFactory<string, Vector3, WorldGraphNode>
	{
		private SimplePrefabFactory PrefabFactory;

		private WorldGraphNode Prefab;

		public Factory(SimplePrefabFactory prefabFactory)
		{
			this.PrefabFactory = prefabFactory;

			// The prefab is loaded once per factory instance, and every Create clones that same
			// asset.
			this.Prefab = Resources.Load<WorldGraphNode>("ProgrammerPrefabs/WorldGraph/GraphNode");
		}

		public WorldGraphNode Create(string param, Vector3 position)
		{
			var node = PrefabFactory.Instantiate(Prefab, position, default(Quaternion));
			node.WaypointId = param;
			node.gameObject.InitializeChildren();
			return node;
		}
	}

	[SwitchBladeInject]
	private IWorldGraphNodeSelectionDelegate Delegate;

	[SwitchBladeInject]
	private IWaypointInfoService InfoService;

	public event Action OnNodeArtChanged;

	/// <summary>
	/// Beware, Waypoint ID can be null!
	/// </summary>
	public string WaypointId { get; private set; }

	[LimitAnimParameter(LimitAnimParameterType.Bool)]
	public AnimParameterSelector IsLocked;

	/// <summary>
	/// Stays false until the first Update, so art changes made during Initialized do not raise
	/// OnNodeArtChanged.
	/// </summary>
	private bool HasUpdated = false;

	public GameObject LockedNodeArt;
	public GameObject CustomNodeArt;
	public GameObject NodeArt;

	private LensManager<MutableLens<Material[]>, Material[]> MaterialLensManager
		= new LensManager<MutableLens<Material[]>, Material[]>(null);

	private float? LastClickTime;

	protected override void Initialized()
	{
		this.InjectFields();

		UpdateArt();
	}

	private void Update()
	{
		UpdateArt();
		HasUpdated = true;
	}

	private void UpdateArt()
	{
		bool modifiedArt = false;
		// A null waypoint id means the node is never shown as locked.
		bool locked = WaypointId != null && !InfoService.IsWaypointWalkable(WaypointId);
		// Custom art applies only when the node is not locked and at least one lens exists; the
		// most recently created lens supplies the materials.
		bool custom = !locked && MaterialLensManager.Lenses.Count > 0;

		if(LockedNodeArt != null && LockedNodeArt.activeSelf != locked)
		{
			LockedNodeArt.SetActive(locked);
			modifiedArt = true;
		}

		if(CustomNodeArt != null && CustomNodeArt.activeSelf != custom)
		{
			CustomNodeArt.SetActive(custom);
			modifiedArt = true;
		}

		if(CustomNodeArt != null && custom)
		{
			Renderer renderer = CustomNodeArt.GetComponent<Renderer>();
			if(renderer != null)
			{
				// Compares the arrays element by element so materials are reassigned, and a change
				// reported, only when they actually differ.
				if(!renderer.sharedMaterials.SequenceEqual(MaterialLensManager.Lenses[MaterialLensManager.Lenses.Count - 1].Data))
				{
					renderer.sharedMaterials = MaterialLensManager.Lenses[MaterialLensManager.Lenses.Count - 1].Data;
					modifiedArt = true;
				}
			}
		}

		// Locked and custom are mutually exclusive, so exactly one of the three art states is
		// active.
		bool basic = !custom && !locked;
		if(NodeArt.activeSelf != basic)
		{
			NodeArt.SetActive(basic);
			modifiedArt = true;
		}

		IsLocked.ApplyBool(locked);

		if(HasUpdated && modifiedArt && OnNodeArtChanged != null)
		{
			OnNodeArtChanged();
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		bool doubleClick = false;
		// Two clicks less than 0.3 unscaled seconds apart count as a double click: clicks at 5.0
		// and 5.2 run, while 5.0 and 5.4 travel.
		if(LastClickTime != null && Time.unscaledTime - LastClickTime.Value < 0.3f)
		{
			doubleClick = true;
		}
		LastClickTime = Time.unscaledTime;

		if(doubleClick)
		{
			Delegate.TryRunToWaypoint(transform.position, WaypointId);
		}
		else
		{
			Delegate.TryTravelToWaypoint(transform.position, WaypointId);
		}
	}

	public IMutableLens<Material[]> RequestMaterialLens()
	{
		return MaterialLensManager.CreateLens();
	}
}
