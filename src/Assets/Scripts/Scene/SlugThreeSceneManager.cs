/*
 * Loads scenes through an async load manager while recording every requested path and a transition
 * count, and keeps a separate stack of back procedures. History appenders push procedures onto
 * that stack, and GoBack pops the newest one and runs it, which for both procedures here calls
 * LoadLevel again. TransitionToSpecifiedScene reloads a fixed path, ActiveSceneHistoryAppender
 * captures the active scene's name, and CavernHistoryAppenderAndTransition reloads whatever cavern
 * the player's locale names at the moment it proceeds.
 */
using System.Collections.Generic;
using DALRARA.SwitchBlade;

public class SlugThreeSceneManager : SwitchBladeInitializableBehaviour
{
	private AsyncLoadManager Manager;

	public int TotalTransitionsDuringSession { get; private set; }

	private List<string> MutableSceneHistory = new List<string>();
	private IList<string> ReadOnlySceneHistory;
	/// <summary>
	/// Read-only view over the path list; Initialize runs first so that the view exists.
	/// </summary>
	public IList<string> SceneHistory
	{
		get
		{
			Initialize();
			return ReadOnlySceneHistory;
		}
	}

	protected override void Initialized()
	{
		Manager = this.InjectResolveType<AsyncLoadManager>(false, null);
		ReadOnlySceneHistory = MutableSceneHistory.AsReadOnly();
	}

	public void LoadLevel(string path)
	{
		Initialize();
		MutableSceneHistory.Add(path);
		TotalTransitionsDuringSession++;
		Manager.TryLoadSceneAsync(path);
	}

	private List<ISceneTransitionProcedure> History = new List<ISceneTransitionProcedure>();

	public void AddToHistory(ISceneTransitionProcedure backProcedure)
	{
		History.Add(backProcedure);
	}

	public bool CanGoBack
	{
		get
		{
			return History.Count > 0;
		}
	}

	public void GoBack()
	{
		
		if (History.Count > 0)
		{
			// Pops before proceeding, so a procedure that adds new history during Proceed is not
			// the one removed.
			ISceneTransitionProcedure backProcedure = History[History.Count - 1];
			History.RemoveAt(History.Count - 1);
			backProcedure.Proceed();
		}
	}
}

public class TransitionToSpecifiedScene : ISceneTransitionProcedure
{
	public string RuntimePath;
	private SlugThreeSceneManager Manager;

	public TransitionToSpecifiedScene(string runtimePath, SlugThreeSceneManager manager)
	{
		RuntimePath = runtimePath;
		Manager = manager;
	}

	public void Proceed()
	{
		Manager.LoadLevel(RuntimePath);
	}
}

public class ActiveSceneHistoryAppender : ISceneHistoryAppender
{
	private SlugThreeSceneManager SceneManager;
	public ActiveSceneHistoryAppender(SlugThreeSceneManager sceneManager)
	{
		SceneManager = sceneManager;
	}

	public void TryAppendHistory()
	{
		// Stores the scene name, not its full path, for LoadLevel to use later.
		SceneManager.AddToHistory(new TransitionToSpecifiedScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, SceneManager));
	}
}

public class CavernHistoryAppenderAndTransition : ISceneHistoryAppender, ISceneTransitionProcedure
{
	private SlugThreeSceneManager Manager;
	private PlayerInformationService InfoService;
	private WorldGraphSceneDatabase SceneDatabase;

	public CavernHistoryAppenderAndTransition(SlugThreeSceneManager manager, PlayerInformationService infoService, WorldGraphSceneDatabase sceneDatabase)
	{
		Manager = manager;
		InfoService = infoService;
		SceneDatabase = sceneDatabase;
	}

	void ISceneTransitionProcedure.Proceed()
	{
		// Looks up the locale at proceed time, so the cavern returned to is the player's latest
		// locale.
		Manager.LoadLevel(SceneDatabase.SceneInfoForSceneId(InfoService.Locale.SceneId).RuntimePath);
	}

	public void TryAppendHistory()
	{
		Manager.AddToHistory(this);
	}
}
