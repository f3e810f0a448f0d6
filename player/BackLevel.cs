// The BackLevel scene (briefing before the level, statistics and outro after it) and its UI prefab.
using UnityEngine;
using UnityEngine.UI;
using static Player.Build;

namespace Player
{
	public static partial class Scenes
	{
		static void BackLevel ()
		{
			Loader();
			Camera();
			// MainModule is a struct view of the particle system, so setting loop on this local
			// copy still changes the system itself.
			ParticleSystem.MainModule binary = Obj("ParticleBinary").Add<ParticleSystem>().main;
			binary.loop = true;
			// The scene object is added last, after the loader, camera and particle object already
			// exist.
			Obj("SceneBackLevel").Add<SceneBackLevel>();
		}

		static GameObject UIBackLevelPrefab ()
		{
			// The canvas has no parent and is the root of the prefab returned at the end.
			Transform canvas = UI("UIBackLevel", null, typeof(Canvas)).transform;

			Transform intro = UI("PanelIntro", canvas).transform;
			// The intro background starts fully transparent.
			Picture("ImageIntroBackground", intro).color = new Color(0, 0, 0, 0);
			Label("TextIntro", intro, "Transmission:\nInvaders breach the Binary Void").gameObject.Add<TextUnfold>().gameObject.Hidden();

			Transform map = UI("PanelBinaryMap", canvas).transform;
			Label("TextData", map, "Binary map\nSector 7: invader signature").gameObject.Hidden();
			Picture("ImageEnemy", map).gameObject.Hidden();
			Picture("ImageRecticle", map).gameObject.Hidden();

			Transform stat = UI("PanelStat", canvas).transform;
			Label("TextInvadersEliminated", stat, "Invaders eliminated: ").gameObject.Hidden();
			Label("TextLargeInvadersEliminated", stat, "Large invaders eliminated: ").gameObject.Hidden();
			Label("TextDefenders", stat, "Defenders left: ").gameObject.Hidden();
			Label("TextTacticalPointsLevel", stat, "Tactical points this level: ").gameObject.Hidden();
			// This is the only stat label left active on its own, but it stays unseen until
			// PanelStat itself is shown, since every panel is hidden below.
			Label("TextTacticalPoints", stat, "Tactical points: ");

			Transform pressFire = UI("PanelPressFire", canvas).transform;
			Label("TextInfo", pressFire, "").gameObject.Hidden();
			Label("TextPressFire", pressFire, "Press Fire to Start").gameObject.Hidden();

			Transform outro = UI("PanelOutro", canvas).transform;
			Picture("ImageOutro", outro);
			Label("TextOutro", outro, "The Binary Void is safe.\nWell done, Defender.").gameObject.Add<TextUnfold>().gameObject.Hidden();
			Label("TextCredits", outro, "Credits\n\nDesign, code, art and sound: the Defender team\n\nThank you for playing").gameObject.Hidden();

			// The panels are hidden only after their children are built, so each child keeps its
			// own active flag for when its panel is shown.
			foreach (Transform panel in new[] { intro, map, stat, pressFire, outro }) panel.gameObject.Hidden();
			// ImageBlack is created after the hide loop, so it starts active, and as the canvas's
			// last child it is drawn over every panel.
			Picture("ImageBlack", canvas).color = Color.black;
			return canvas.gameObject;
		}
	}
}
