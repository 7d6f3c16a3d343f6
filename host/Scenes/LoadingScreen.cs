using UnityEngine;

namespace Host
{
	static partial class Scenes
	{
		/// <summary>
		/// LoadingScreen: SceneSwitch opens SessionData.LoadScene after half a second; MainCamera.
		/// </summary>
		static void RegisterLoadingScreen()
		{
			Engine.RegisterScene("LoadingScreen", () =>
			{
				Build.Go("SceneSwitch").Add<SceneSwitch>();
				Build.Camera();
			});
		}
	}
}
