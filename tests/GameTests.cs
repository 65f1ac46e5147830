using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.Characters.FirstPerson;
using Xunit;

// The engine is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a clean world at the title screen, with its own save folder.
public class GameTests : IDisposable {

	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets its own folder, which Dispose
	/// deletes.
	/// </summary>
	readonly string dataPath = Directory.CreateTempSubdirectory().FullName;

	public GameTests() {
		// Clear also drops every activeSceneChanged handler, so it must come before the
		// subscription below; otherwise the handler from an earlier test would build each scene
		// twice.
		Engine.Clear();
		Application.persistentDataPath = dataPath;
		SceneManager.activeSceneChanged += Program.BuildScene;
		Load("Title Screen");
	}

	public void Dispose() {
		Directory.Delete(dataPath, true);
	}

	static void Load(string scene) {
		SceneManager.LoadScene(scene);
		Engine.Frame(Program.FrameTime);
	}

	static T Find<T>(string name) {
		return GameObject.Find(name).GetComponent<T>();
	}

	[Fact]
	public void SavedRecordsAreReadBackOrFallBackToTheDefaults() {
		// The defaults are no level times and three total times of 6099.99 each.
		void AssertDefaults() {
			GameManager.GameData defaults = GameManager.LoadData();
			Assert.Empty(defaults.levelTimes);
			Assert.Equal(new[] { 6099.99f, 6099.99f, 6099.99f }, defaults.totalTimes);
		}
		AssertDefaults();

		GameManager.SetBestTimeForLevel("Level 2", 12.5f);
		GameManager.SetBestTotalTimes(new[] { 40f, 50f, 60f });
		GameManager.GameData data = GameManager.LoadData();
		Assert.Equal(12.5f, data.levelTimes["Level 2"]);
		Assert.Equal(new[] { 40f, 50f, 60f }, data.totalTimes);

		GameManager.EraseSaveData();
		AssertDefaults();

		// A two-byte file that can't be read as save data must still give the defaults.
		File.WriteAllBytes(Path.Combine(dataPath, "gameData.dat"), new byte[] { 1, 2 });
		AssertDefaults();
	}

	[Fact]
	public void HoldingTheChargeButtonPowersUpTheHUDsMeterAndShakeFades() {
		Load("Level 1");
		var controller = Find<RigidbodyFirstPersonController>("Player");
		var hud = Find<PlayerHUDController>("HUD");
		Input.SetButton("Fire1", true);
		// With the default surge of 1 s this is 32 frames of 1/32 s, which brings ChargeLevel to
		// exactly 1.
		Program.Frames(controller.movementSettings.TimeToChargeSurge);
		Assert.True(controller.Charging);
		Assert.Equal(200f, hud.ChargeMeter.sizeDelta.x);
		Assert.Equal(1f, hud.ChargeMeterImage.color.a);

		Input.SetButton("Fire1", false);
		// One frame with the button up is enough for Update to reset the charge to zero.
		Engine.Frame(Program.FrameTime);
		Assert.False(controller.Charging);
		Assert.Equal(0f, hud.ChargeMeter.sizeDelta.x);
		Assert.Equal(0f, hud.ChargeMeterImage.color.a);

		Transform camera = controller.GetComponentInChildren<Camera>().transform;
		Vector3 rest = camera.localPosition;
		// The shake fades by 0.5 per second, so 0.175 is gone after 0.35 s, about 11 frames. The
		// 16 frames of Frames(0.5f) clamp it to zero, which puts the camera back at exactly its
		// rest point.
		controller.Shake = 0.175f;
		Engine.Frame(Program.FrameTime);
		Assert.NotEqual(rest, camera.localPosition);
		Program.Frames(0.5f);
		Assert.Equal(rest, camera.localPosition);
	}

	[Fact]
	public void MenuStartsANewGameAndMenuScenesShowTheCursor() {
		Cursor.lockState = CursorLockMode.Locked;
		Cursor.visible = false;
		Program.Menu().StartNewGame();
		Assert.Equal("Level 1", SceneManager.GetActiveScene().name);
		Assert.Empty(GameManager.GetLevelTimes());
		Assert.Equal(0f, GameManager.GetTotalTime());
		Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
		Assert.False(Cursor.visible);

		new MainMenuButton().QuitGame();
		Assert.Equal("Title Screen", SceneManager.GetActiveScene().name);
		Assert.Equal(CursorLockMode.None, Cursor.lockState);
		Assert.True(Cursor.visible);

		Cursor.lockState = CursorLockMode.Locked;
		Cursor.visible = false;
		// No frame runs here, so the cursor has to be freed within the LoadScene call itself.
		SceneManager.LoadScene("End Game");
		Assert.Equal(CursorLockMode.None, Cursor.lockState);
		Assert.True(Cursor.visible);
	}

	[Fact]
	public void TheTutorialRecordsNothingAndLeadsBackToTheTitle() {
		Program.Menu().GoToTutorial();
		Assert.Equal("Tutorial Stage", SceneManager.GetActiveScene().name);
		Engine.Frame(Program.FrameTime);
		Program.BreakWalls();
		// 160 frames, enough for the tutorial to finish and hand back to the title.
		Program.Frames(5f);
		Assert.Equal("Title Screen", SceneManager.GetActiveScene().name);
		// Null rather than empty: the tutorial never starts a set of level times.
		Assert.Null(GameManager.GetLevelTimes());
		Assert.False(File.Exists(Path.Combine(dataPath, "gameData.dat")));
	}

	[Fact]
	public void APoweredUpPlayerBreaksAWall() {
		Load("Level 1");
		GameObject player = GameObject.Find("Player");
		var controller = player.GetComponent<RigidbodyFirstPersonController>();
		var hud = Find<PlayerHUDController>("HUD");
		Transform walls = GameObject.Find("Breakable Walls").transform;
		GameObject wall = walls.GetChild(0).gameObject;

		// Not powered up, or another object: the wall stands.
		wall.SendMessage("OnCollisionEnter", new Collision { gameObject = player });
		Input.SetButton("Fire1", true);
		Program.Frames(controller.movementSettings.TimeToChargeSurge);
		wall.SendMessage("OnCollisionEnter", new Collision { gameObject = GameObject.Find("Debris") });
		Assert.Equal("2 walls left!", hud.WallsLeft.text);
		Assert.False(wall.GetComponent<AudioSource>().isPlaying);

		Program.BreakWall(wall);
		Assert.Equal("1 wall left!", hud.WallsLeft.text);
		// 2 + 3 * 3 = 11 children under the parent once one wall has broken.
		Assert.Equal(2 + 3 * 3, walls.childCount);
		Assert.Equal(controller.movementSettings.TimeToChargeSurge * 0.25f, controller.ChargeLevel);
		Assert.Equal(0.175f, controller.Shake);
		Assert.True(player.transform.GetChild(0).GetComponent<ParticleSystem>().isPlaying);
		var battleCry = player.GetComponent<BattleCry>();
		Assert.True(battleCry.TalkBubblesSystem.isPlaying);
		// The talk bubble matches the clip played, whichever it is.
		for (int i = 0; i < 16; ++i) {
			Assert.Equal(Array.IndexOf(battleCry.Clips, battleCry.m_AudioSource.clip),
				Array.IndexOf(battleCry.TalkBubbles, battleCry.TalkBubblesSystem.GetComponent<ParticleSystemRenderer>().material));
			battleCry.RandomBattleCry();
		}

		// 40 frames leave the wall standing; 8 more make 1.5 s since the hit, the length of the
		// crash clip BuildLevel gives each wall, and by then the wall must be gone.
		Program.Frames(1.25f);
		Assert.False(wall == null);
		Program.Frames(0.25f);
		Assert.True(wall == null);
	}

	[Fact]
	public void FinishingALevelRecordsItsTimeAndMovesOn() {
		Program.Menu().StartNewGame();
		Engine.Frame(Program.FrameTime);
		var hud = Program.BreakWalls();
		Assert.Equal("Finished!", hud.WallsLeft.text);
		Assert.True(hud.NewRecord.enabled);
		Assert.False(hud.TimeToBeat.enabled);
		string finished = hud.Timer.text;
		// 4.5 s after the finish the timer has stopped and the level is still active; 0.5 s more
		// moves the game on to Level 2.
		Program.Frames(4.5f);
		Assert.Equal(finished, hud.Timer.text);
		Assert.Equal("Level 1", SceneManager.GetActiveScene().name);
		Program.Frames(0.5f);
		Assert.Equal("Level 2", SceneManager.GetActiveScene().name);
		float time = GameManager.GetLevelTimes()["Level 1"];
		Assert.Equal(time, GameManager.GetBestTimeForLevel("Level 1"));
		Assert.Equal(time, GameManager.LoadData().levelTimes["Level 1"]);

		// Slower than the best: the time to beat, and the best stays.
		GameManager.SetBestTimeForLevel("Level 4", 0.5f);
		Load("Level 4");
		hud = Program.BreakWalls();
		Assert.False(hud.NewRecord.enabled);
		Assert.True(hud.TimeToBeat.enabled);
		// Minutes, seconds and hundredths: 0.5 s shows as 00:00:50.
		Assert.Equal("00:00:50", hud.CurrentBestTime.text);
		Program.WaitForNextScene();
		Assert.Equal("End Game", SceneManager.GetActiveScene().name);
		Assert.True(GameManager.GetLevelTimes()["Level 4"] > 0.5f);
		Assert.Equal(0.5f, GameManager.LoadData().levelTimes["Level 4"]);
	}

	[Fact]
	public void TheEndScreenRanksTheRunAmongTheTopThree() {
		var medal = new Color(1f, 1f, 0.5f);
		GameManager.StartNewGame();
		var levels = GameManager.GetLevelTimes();
		levels["Level 1"] = 10f;
		levels["Level 2"] = 20f;
		levels["Level 3"] = 30f;
		// The run adds up to 10 + 20 + 30 + 5.5 = 65.5 s, shown as 01:05:50. That ranks second
		// against 60, 70 and 80, so the saved list becomes 60, 65.5, 70 and drops 80.
		levels["Level 4"] = 5.5f;
		GameManager.SetBestTotalTimes(new[] { 60f, 70f, 80f });
		Load("End Game");
		var roundup = Find<EndGameRoundup>("End Game");
		Assert.Equal("01:05:50", roundup.TotalTime.text);
		Assert.Equal(new[] { "00:10:00", "00:20:00", "00:30:00", "00:05:50" },
			new[] { roundup.LevelOneTime.text, roundup.LevelTwoTime.text, roundup.LevelThreeTime.text, roundup.LevelFourTime.text });
		Assert.Equal(new[] { "01:00:00", "01:05:50", "01:10:00" },
			new[] { roundup.BestTime.text, roundup.BestTimeRunnerUp.text, roundup.BestTimeSecondRunnerUp.text });
		Assert.Equal(medal, roundup.BestTimeRunnerUp.color);
		Assert.NotEqual(medal, roundup.BestTime.color);
		Assert.Equal(new[] { 60f, 65.5f, 70f }, GameManager.LoadData().totalTimes);

		// Slower than all three: nothing changes.
		levels["Level 4"] = 100f;
		Load("End Game");
		roundup = Find<EndGameRoundup>("End Game");
		Assert.Equal("01:10:00", roundup.BestTimeSecondRunnerUp.text);
		Assert.NotEqual(medal, roundup.BestTimeSecondRunnerUp.color);
		Assert.Equal(new[] { 60f, 65.5f, 70f }, GameManager.LoadData().totalTimes);
	}

	[Fact]
	public void TheMinimapCameraFollowsThePlayerFromAbove() {
		Load("Level 1");
		Transform player = GameObject.Find("Player").transform;
		// After one frame the minimap must take the player's x and z at a height of 50, looking
		// straight down with the player's 45° turn.
		player.position = new Vector3(3f, 1f, 7f);
		player.rotation = Quaternion.Euler(0f, 45f, 0f);
		Engine.Frame(Program.FrameTime);
		Transform minimap = GameObject.Find("Minimap Camera").transform;
		Assert.Equal(new Vector3(3f, 50f, 7f), minimap.position);
		Assert.Equal(new Vector3(90f, 45f, 0f), minimap.rotation.eulerAngles);
	}

	[Fact]
	public void TimesShowMinutesSecondsAndHundredths() {
		// 65.25 s is 1 minute, 5 seconds and 25 hundredths.
		Assert.Equal("01:05:25", PlayerHUDController.GetFormattedTime(65.25f));
	}
}
