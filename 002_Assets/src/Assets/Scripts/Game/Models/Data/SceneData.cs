/*
 * Tracks the current and previous scene and raises OnSceneChange after each actual change.
 */
namespace Assets.Scripts.Game.Models.Data
{
	/// <summary>
	/// Holds reference to scene variables
	/// </summary>
	public class SceneData
	{
	    public delegate void SceneChangedEvent(SceneType oldScene, SceneType newScene);

	    public event SceneChangedEvent OnSceneChange;

        private SceneType _currentScene;

	    public SceneType CurrentScene
	    {
	        get { return _currentScene; }
	        set
	        {
	            // Assigning the current scene again is ignored, so PreviousScene stays put and no
	            // event fires.
	            if (_currentScene == value) return;

	            // PreviousScene is set before the event fires, so handlers can also read it from
	            // this object.
	            PreviousScene = _currentScene;
	            _currentScene = value;

	            if (OnSceneChange != null) OnSceneChange.Invoke(PreviousScene, CurrentScene);
	        }
	    }

	    public SceneType PreviousScene { get; private set; }

	    public SceneData()
	    {
	        _currentScene = SceneType.Loader;
            PreviousScene = SceneType.Loader;
        }
    }
}
