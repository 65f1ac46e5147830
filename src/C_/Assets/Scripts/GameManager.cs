/*
 * Keeps one GameManager alive across scene loads and reaches it from static methods through
 * _instance. Start loads best times from a binary save file and watches scene changes to free the
 * cursor on menu scenes. StartNewGame clears the run's level times, and CompleteLevel stores a
 * level's time, saves it as the level record when it beats the stored one, then loads the next
 * scene by build index. The static methods rely on Awake having set _instance and Start having
 * loaded savedGameData.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour {

	private static GameManager _instance;
	public GameData savedGameData;
	public Dictionary<string,float> currentLevelTimes;
	public float currentTotalTime;
	public Scene[] GameLevels;

	/// <summary>
	/// The first instance survives scene loads and becomes _instance; any later copy destroys its
	/// own GameObject, so only one holds the data.
	/// </summary>
	void Awake() {
		// Singleton Pattern
		if(_instance == null) {
			DontDestroyOnLoad(this.gameObject);
			_instance = this;
		}
		else if (_instance != this) {
			Destroy(this.gameObject);
		}
	}

	void Start() {
		savedGameData = LoadData();
		print("Loaded game data!");
		AuditSavedData();

		SceneManager.activeSceneChanged += OnActiveSceneChanged;
	}

	static void AuditSavedData() {
		print("BEST LEVEL TIMES:");
		foreach (KeyValuePair<string,float> kvp in _instance.savedGameData.levelTimes) {
			string key = kvp.Key;
			float value = kvp.Value;
			Debug.LogFormat("  Level “{0}” -- {1}",key,value);
		}
		print("TOP TOTAL TIMES:");
		for (int i=0; i < _instance.savedGameData.totalTimes.Length; ++i) {
			Debug.LogFormat("  {0}",_instance.savedGameData.totalTimes[i]);
		}
	}

	void OnActiveSceneChanged(Scene OldScene, Scene NewScene) {

		// If this is a menu scene, make the Mouse cursor visible.
		string[] Menus = new string[]{"Title Screen","End Game"};
		// IndexOf returns -1 for names outside Menus, so gameplay scenes leave the cursor state
		// unchanged.
		if (System.Array.IndexOf(Menus, NewScene.name) >= 0) {

			// Show Mouse Cursor.
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;

		}

	}

	/// <summary>
	/// A non-null dictionary is what lets CompleteLevel record times, since it skips recording
	/// while this is null.
	/// </summary>
	public static void StartNewGame() {
		
		// Create a new dictionary of currentLevelTimes.
		_instance.currentLevelTimes = new Dictionary<string, float>();

		// Reset currentTotalTime to 0
		_instance.currentTotalTime = 0f;

		// Load the first Level, in this case, Level 1.
		GoToLevel("Level 1");
	}

	public static void GoToNextLevel() {

		// Get the build index of the current scene.
		Scene scene = SceneManager.GetActiveScene();

		// Determine which scene number is after the current one, looping where necessary.
		int nextSceneIndex = (scene.buildIndex+1) % SceneManager.sceneCountInBuildSettings;

		// Load that scene.
		SceneManager.LoadScene(nextSceneIndex);

	}

	public static void GoToLevel(string levelName) {
		// Load specific scene based on its name.
		SceneManager.LoadScene(levelName);
	}

	public static void CompleteLevel(string levelName, float levelTime) {
		Debug.LogFormat("Finished {0} with a time of {1}!",levelName,levelTime);
		// Null when StartNewGame has not run this session; the time is then neither stored nor
		// compared with the record, but the level still advances.
		if (_instance.currentLevelTimes != null) {
			_instance.currentLevelTimes[levelName] = levelTime;
			if (levelTime < GetBestTimeForLevel(levelName)) {
				Debug.LogFormat(" THAT'S A NEW RECORD!");
				SetBestTimeForLevel(levelName,levelTime);
			}
		}
		GoToNextLevel();
	}

	public static float GetTotalTime() {
		float time = 0f;
		if (_instance.currentLevelTimes != null) {
			
			foreach (KeyValuePair<string,float> entry in _instance.currentLevelTimes)
			{
			    time += entry.Value;
			}

		}
		return time;
	}

	public static Dictionary<string,float> GetLevelTimes() {
		// Returns a dictionary of the times for each level.
		return _instance.currentLevelTimes;
	}

	public static float GetBestTimeForLevel(string levelName) {
		// Levels with no saved entry get this default, so any shorter time counts as a record.
		float bestTime = 6099.99f;
		if (_instance.savedGameData.levelTimes.ContainsKey(levelName)) {
			bestTime = _instance.savedGameData.levelTimes[levelName];
		}
		return bestTime;
	}

	public static float[] GetBestTotalTimes() {
		return _instance.savedGameData.totalTimes;
	}

	public static void SetBestTotalTimes(float[] Times) {
		Debug.LogFormat("Setting High Score list to: {0}",Times);
		_instance.savedGameData.totalTimes = Times;
		SaveData();
	}

	public static float SetBestTimeForLevel(string levelName,float time) {
		float MinLevelTime = 0f;
		float bestRecord = 6099.99f;
		Debug.LogFormat("Set best time for {0} to {1}",levelName,time);
		// If the dictionary already contains a value for this level
		if (_instance.savedGameData.levelTimes.ContainsKey(levelName)) {
			bestRecord = _instance.savedGameData.levelTimes[levelName];
		}
		// Return the smaller of the current record or the older one.
		float newTime = Mathf.Clamp(time,MinLevelTime,bestRecord);
		_instance.savedGameData.levelTimes[levelName] = newTime;
		SaveData();
		return newTime;
	}

	public static void EraseSaveData() {
		_instance.savedGameData.levelTimes = new Dictionary<string, float>();
		_instance.savedGameData.totalTimes = new float[3]{ 6099.99f, 6099.99f, 6099.99f };
		SaveData();
	}

	public static void SaveData() {

		Debug.LogFormat("Saving Data...");
		AuditSavedData();

		// File.Create overwrites an existing file, so each save rewrites the whole record set.
		FileStream file = File.Create(Application.persistentDataPath + "/gameData.dat");

		GameData data = new GameData();
		data.levelTimes = _instance.savedGameData.levelTimes;
		data.totalTimes = _instance.savedGameData.totalTimes;

		BinaryWriter writer = new BinaryWriter(file);
		// Layout: Int32 level count, then per level a length-prefixed string and a Single, then an
		// Int32 count of total times and that many Singles; LoadData reads in exactly this order.
		writer.Write(data.levelTimes.Count);
		foreach (KeyValuePair<string,float> entry in data.levelTimes) {
			writer.Write(entry.Key);
			writer.Write(entry.Value);
		}
		writer.Write(data.totalTimes.Length);
		for (int i=0; i<data.totalTimes.Length; ++i) {
			writer.Write(data.totalTimes[i]);
		}
		writer.Close();
	}

	public static GameData LoadData() {

		GameData data = new GameData();

		if (File.Exists(Application.persistentDataPath + "/gameData.dat")) {
			FileStream file = File.Open(Application.persistentDataPath + "/gameData.dat", FileMode.Open);
			BinaryReader reader = new BinaryReader(file);
			try {
				data.levelTimes = new Dictionary<string,float>();
				int levelCount = reader.ReadInt32();
				for (int i=0; i<levelCount; ++i) {
					string key = reader.ReadString();
					// Assigning by key keeps the last value for a repeated key instead of
					// throwing.
					data.levelTimes[key] = reader.ReadSingle();
				}
				int totalCount = reader.ReadInt32();
				data.totalTimes = new float[totalCount];
				for (int i=0; i<totalCount; ++i) {
					data.totalTimes[i] = reader.ReadSingle();
				}
			}
			catch (System.Exception) {
				// Unreadable save data falls back to the defaults.
				data.levelTimes = new Dictionary<string,float>();
				// Both fields are replaced, so level times read before the failure are dropped
				// too.
				data.totalTimes = new float[3] { 6099.99f, 6099.99f, 6099.99f };
			}
			reader.Close();
			Debug.LogFormat("loaded data from {0}",Application.persistentDataPath + "/gameData.dat");
		}
		else {
			data.levelTimes = new Dictionary<string,float>();
			data.totalTimes = new float[3] { 6099.99f, 6099.99f, 6099.99f };
		}

		return data;
	}

	[System.Serializable]
	public class GameData {
		public Dictionary<string,float> levelTimes;
		public float[] totalTimes;
	}
}
