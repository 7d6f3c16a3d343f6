namespace Host
{
	/// <summary>
	/// The scenes and prefabs of the game, built as the Unity editor saved them. One file a scene: Boot.cs,
	/// LoadingScreen.cs, LevelPack.cs, Game.cs, Editor.cs (helpers in Build.cs).
	/// </summary>
	static partial class Scenes
	{
		public static void RegisterAll()
		{
			RegisterBoot();
			RegisterLoadingScreen();
			RegisterLevelPack();
			RegisterGame();
			RegisterEditor();
		}

		static partial void RegisterGame();
		static partial void RegisterEditor();
	}
}
