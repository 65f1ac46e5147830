// The host's part, which Unity does for the game: it builds each scene's objects as the editor placed them,
// with their fields wired, and plays the game frame by frame through the Unity stand-in (stubs/UnityEngine).
// Clips and materials are blank placeholders.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;

/// <summary>
/// Plays one whole run of the game without a player. Main hooks BuildScene to scene changes so that
/// each load builds its objects, then drives the menu, the tutorial and each level in turn until
/// the End Game scene is active, and prints the roundup. PlayLevel calls BreakWalls, and BreakWalls
/// calls BreakWall for each wall. Time moves only through Engine.Frame, always in FrameTime steps,
/// and the game's own scripts decide when a scene changes.
/// </summary>
public static class Program {

	/// <summary>
	/// A power of two, so adding it up is exact: Frames(1f) runs exactly 32 frames, and a charge or
	/// a delay of whole seconds lands on a frame boundary.
	/// </summary>
	public const float FrameTime = 1f / 32f;

	public static void Main() {
		// This must come before the first LoadScene, which raises the event inside the call;
		// without it nothing is built and Menu() would fail on a null Find.
		SceneManager.activeSceneChanged += BuildScene;
		SceneManager.LoadScene("Title Screen");
		// One frame lets the engine run Awake and Start on the new title objects before the menu
		// is used.
		Frames(FrameTime);

		Console.WriteLine("== Title Screen: Tutorial");
		Menu().GoToTutorial();
		PlayLevel();

		Console.WriteLine("== Title Screen: Start New Game");
		Menu().StartNewGame();
		// Each pass plays whatever level is active, so the number of levels comes from the game's
		// own scene order and not from this loop.
		while (SceneManager.GetActiveScene().name != "End Game") {
			PlayLevel();
		}

		// One frame runs Awake and Start on the End Game objects before their texts are read.
		Frames(FrameTime);
		Console.WriteLine("== End Game");
		EndGameRoundup roundup = GameObject.Find("End Game").GetComponent<EndGameRoundup>();
		foreach (Text text in new[] { roundup.TotalTime, roundup.LevelOneTime, roundup.LevelTwoTime, roundup.LevelThreeTime,
				roundup.LevelFourTime, roundup.BestTime, roundup.BestTimeRunnerUp, roundup.BestTimeSecondRunnerUp }) {
			Console.WriteLine("  {0}: {1}", text.gameObject.name, text.text);
		}
	}

	public static MainMenuButton Menu() {
		return GameObject.Find("Menu").GetComponent<MainMenuButton>();
	}

	/// <summary>
	/// Counts frames rather than measuring time, so a length that is not a multiple of FrameTime
	/// rounds up: 0.1 s runs at t = 0, 0.03125, 0.0625 and 0.09375, four frames. Zero or less runs
	/// none.
	/// </summary>
	public static void Frames(float seconds) {
		for (float t = 0f; t < seconds; t += FrameTime) {
			Engine.Frame(FrameTime);
		}
	}

	// Plays the level, then waits for the game to move on.
	public static void PlayLevel() {
		Console.WriteLine("== " + SceneManager.GetActiveScene().name);
		// Starts the new level's components before any wall is hit.
		Frames(FrameTime);
		PlayerHUDController hud = BreakWalls();
		Console.WriteLine(hud.NewRecord.enabled ? hud.NewRecord.text : hud.TimeToBeat.text + " " + hud.CurrentBestTime.text);
		WaitForNextScene();
	}

	/// <summary>
	/// Compares build indexes, so it returns on the first frame of any other scene. If the game
	/// never changes scene, it never returns.
	/// </summary>
	public static void WaitForNextScene() {
		int scene = SceneManager.GetActiveScene().buildIndex;
		while (SceneManager.GetActiveScene().buildIndex == scene) {
			Engine.Frame(FrameTime);
		}
	}

	// Breaks each wall of the level and gives back its HUD.
	public static PlayerHUDController BreakWalls() {
		PlayerHUDController hud = GameObject.Find("HUD").GetComponent<PlayerHUDController>();
		Transform minimap = GameObject.Find("Minimap Camera").transform;
		Transform walls = GameObject.Find("Breakable Walls").transform;
		// The children are copied out first because breaking a wall adds new children under this
		// parent, so an index taken later would land on those new children instead of the next
		// wall.
		foreach (Transform wall in Enumerable.Range(0, walls.childCount).Select(walls.GetChild).ToArray()) {
			BreakWall(wall.gameObject);
			Frames(FrameTime);
			Console.WriteLine("  {0}  {1}  minimap camera at {2}", hud.WallsLeft.text, hud.Timer.text, minimap.position);
		}
		return hud;
	}

	// Holds the charge button until powered up, runs the player into the wall as physics would report it, and lets go.
	public static void BreakWall(GameObject wall) {
		GameObject player = GameObject.Find("Player");
		Input.SetButton("Fire1", true);
		// Charging turns true once ChargeLevel is clamped to TimeToChargeSurge; with the default
		// of 1 s that takes 32 frames.
		while (!player.GetComponent<RigidbodyFirstPersonController>().Charging) {
			Frames(FrameTime);
		}
		// Stands the player one unit short of the wall along z, the direction the walls are laid
		// out in.
		player.transform.position = wall.transform.position - new Vector3(0f, 0f, 1f);
		// Every component on the wall that has an OnCollisionEnter gets this collision.
		wall.SendMessage("OnCollisionEnter", new Collision { gameObject = player, relativeVelocity = new Vector3(0f, 0f, 8f) });
		Input.SetButton("Fire1", false);
	}

	public static void BuildScene(Scene oldScene, Scene scene) {
		if (scene.name == "Title Screen") {
			new GameObject("Game Manager", typeof(GameManager));
			new GameObject("Menu", typeof(MainMenuButton));
		}
		else if (scene.name == "End Game") {
			EndGameRoundup roundup = new GameObject("End Game").AddComponent<EndGameRoundup>();
			roundup.TotalTime = NewText("Total Time");
			roundup.LevelOneTime = NewText("Level 1");
			roundup.LevelTwoTime = NewText("Level 2");
			roundup.LevelThreeTime = NewText("Level 3");
			roundup.LevelFourTime = NewText("Level 4");
			roundup.BestTime = NewText("Best Time");
			roundup.BestTimeRunnerUp = NewText("Runner Up");
			roundup.BestTimeSecondRunnerUp = NewText("Second Runner Up");
		}
		else {
			BuildLevel(scene.buildIndex);
		}
	}

	/// <summary>
	/// Builds one level for the given build index: the player with its sound and particles, the HUD
	/// texts and charge meter, the row of walls, and the minimap camera.
	/// </summary>
	static void BuildLevel(int buildIndex) {
		// The player: the burst's particles come first among its children, as BreakableWall takes the first it finds.
		GameObject player = new GameObject("Player", typeof(RigidbodyFirstPersonController), typeof(AudioSource));
		player.tag = "Player";
		BattleCry battleCry = player.AddComponent<BattleCry>();
		battleCry.Clips = new[] { new AudioClip { name = "Charge!", length = 1f }, new AudioClip { name = "Hyah!", length = 0.5f } };
		battleCry.TalkBubbles = new[] { new Material { name = "Charge! bubble" }, new Material { name = "Hyah! bubble" } };
		battleCry.m_AudioSource = player.GetComponent<AudioSource>();
		NewChild(player, "Burst", typeof(ParticleSystem));
		battleCry.TalkBubblesSystem = NewChild(player, "Talk Bubbles", typeof(ParticleSystem), typeof(ParticleSystemRenderer)).GetComponent<ParticleSystem>();
		// The controller's Start finds this camera through GetComponentInChildren and takes this
		// local position as the rest point that its shake is added to.
		NewChild(player, "Camera", typeof(Camera)).transform.localPosition = new Vector3(0f, 1.6f, 0f);

		PlayerHUDController hud = new GameObject("HUD").AddComponent<PlayerHUDController>();
		hud.WallsLeft = NewText("Walls Left");
		hud.TotalTimer = NewText("Total Timer");
		hud.Timer = NewText("Timer");
		hud.NewRecord = NewText("New Record", "This is a new record!");
		hud.CurrentBestTime = NewText("Current Best Time");
		hud.TimeToBeat = NewText("Time To Beat", "Time to beat:");
		// The cast holds because the stub's GameObject constructor uses the RectTransform it is
		// given as the object's transform.
		hud.ChargeMeter = (RectTransform)new GameObject("Charge Meter", typeof(RectTransform), typeof(Image)).transform;
		hud.ChargeMeter.sizeDelta = new Vector2(200f, 20f);
		hud.ChargeMeterImage = hud.ChargeMeter.GetComponent<Image>();

		// Two or three walls down the level, each a sheetrock panel that breaks into debris.
		GameObject walls = new GameObject("Breakable Walls");
		// A single Debris object is handed to every wall of the level.
		GameObject debris = new GameObject("Debris", typeof(Rigidbody));
		// Odd build indexes get two walls and even ones three: index 1 gives 3 − 1 = 2, index 2
		// gives 3 − 0 = 3.
		for (int i = 0; i < 3 - buildIndex % 2; ++i) {
			GameObject wall = new GameObject("Wall", typeof(Collider), typeof(AudioSource), typeof(BreakableWall));
			wall.transform.parent = walls.transform;
			// Walls stand in a line at z = 8, 16 and 24, with x set to the build index.
			wall.transform.position = new Vector3(buildIndex, 0f, 8f * (i + 1));
			wall.transform.localScale = new Vector3(1f, 1f, 1.5f);
			wall.GetComponent<AudioSource>().clip = new AudioClip { name = "Crash", length = 1.5f };
			BreakableWall breakable = wall.GetComponent<BreakableWall>();
			breakable.Debris = debris;
			breakable.Sheetrock = NewChild(wall, "Sheetrock");
			breakable.Sheetrock.transform.localScale = new Vector3(0.25f, 3f, 2f);
		}

		new GameObject("Minimap Camera", typeof(Camera), typeof(MinimapCameraController)).transform.position = new Vector3(0f, 50f, 0f);
	}

	/// <summary>
	/// The parent is set after the child is built, and the stub's parent setter keeps the child's
	/// world position, so the child's local position becomes its offset from the parent.
	/// </summary>
	static GameObject NewChild(GameObject parent, string name, params Type[] components) {
		GameObject child = new GameObject(name, components);
		child.transform.parent = parent.transform;
		return child;
	}

	static Text NewText(string name, string text = "") {
		Text uiText = new GameObject(name, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
		uiText.text = text;
		return uiText;
	}
}
