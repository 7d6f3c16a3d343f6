using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	static partial class Scenes
	{
		/// <summary>
		/// Boot, the first scene. Built in this order, so Awake runs in it:
		/// - GameController (kept over scene loads): Garnodex.GameController restores or makes the profile,
		///   DevMode (disabled), SceneLoader going on to LevelPack, ProfileSwitch;
		///   child InputName with the name InputField, whose end of edit calls EnterPlayerName.
		/// - Tutorial (kept over scene loads) with its GUIHolder as first child; after GameController, as its
		///   Awake reads the restored player; saving and every scene switch use it.
		/// - SoundController (kept over scene loads; it adds its music and sound AudioSources).
		/// - _http (kept over scene loads) with HttpScript, the stats poster Ixrarex finds by that name.
		/// - MainCamera.
		/// </summary>
		static void RegisterBoot()
		{
			Engine.RegisterScene("Boot", () =>
			{
				GameObject gc = Build.Go("GameController");
				var controller = gc.Add<Garnodex.GameController>();
				gc.Add<DevMode>(d => d.enabled = false);
				gc.Add<SceneLoader>(s => s.SceneToLoad = "LevelPack");
				gc.Add<ProfileSwitch>();
				GameObject input = Build.Ui("InputName", gc);
				Build.Label("Title", input, "gui_enter_name").At(0f, 80f);
				controller.NameInputField = input.Add<InputField>();
				Build.Listen(controller.NameInputField.onEndEdit, text => controller.EnterPlayerName());

				GameObject tutorial = Build.Go("Tutorial").With<Tutorial>(t =>
				{
					t.active = true;
					t.baseTutorialActive = true;
				});
				Build.Go("GUIHolder", tutorial);

				Build.Go("SoundController").Add<SoundController>();
				Build.Go("_http").Add<HttpScript>();
				Build.Camera();
			});
		}
	}
}
