// Stands in for the Unity engine's SceneManager: scenes are the builders the host registers with EngineHost.
namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		/// <summary>Queues the load (name case-insensitive); it happens at the start of the next frame.</summary>
		public static void LoadScene(string sceneName) => EngineHost.QueueScene(sceneName);
	}
}
