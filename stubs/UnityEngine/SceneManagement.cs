// A plain stand-in for the Unity engine (written from the game's callers): SceneManager over the scenes the host registers.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() => new Scene { name = Engine.activeScene, buildIndex = Engine.activeSceneIndex };
		/// <summary>Switches at the end of the frame.</summary>
		public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
		public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(Engine.SceneName(sceneBuildIndex) ?? "#" + sceneBuildIndex);
	}
}
