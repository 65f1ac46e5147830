using System;
using UnityEngine;
using UnityStandardAssets.Characters.FirstPerson;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PlayerHUDController : MonoBehaviour {
	
	private RigidbodyFirstPersonController PlayerController;

	// Timer data.
	bool _levelComplete = false;
	private float StartTime;

	// Bar Data.
	public RectTransform ChargeMeter;
	public Image ChargeMeterImage;
	private float MeterMaxWidth;
	private float MeterHeight;
	private float TimeCompleted;

	// Remaining Wall count 
	private int _wallCount;
	/// <summary>
	/// Setting 0 ends the level. Any other value only refreshes the label.
	/// </summary>
	public int WallCount {
		get { return _wallCount; }
		protected set { 
			_wallCount = value;
			if (value == 0) {
				OnDestroyLastWall();
			}
			else {
				// Plural suffix: 1 wall, 3 walls.
				string EndText = _wallCount <= 1 ? string.Empty : "s";
				WallsLeft.text = string.Format("{0} wall{1} left!",_wallCount,EndText);
		    }
		}
	}
	public static void DestroyWall() {
		// Static, so walls can call it without a reference. It acts on the HUD that last ran
		// Awake.
		instance.WallCount = instance.WallCount - 1;
	}

	// Text Objects.
	public Text WallsLeft;      // How many walls remains in the level.
	public Text TotalTimer;		// The total time spent completing all levels.
	public Text Timer;			// The amount of time spent in this level.
	public Text NewRecord;      // "This is a new record!" text object.
	public Text CurrentBestTime;// the current level best time.
	public Text TimeToBeat;     // If they're not going to...

	// Singleton
	private static PlayerHUDController instance;

	void Awake() {
		// Make an instance of THIS object that we'll pass to the DestroyWall static method.
		instance = this;

		// Reset the clock on Awake.
		StartTime = Time.time;

		// Hide the record, total time and best time text objects.
		NewRecord.enabled = false;
		TotalTimer.enabled = false;
		TimeToBeat.enabled = false;
		CurrentBestTime.enabled = false;

		// Store the actual width of the charge meter.
		Vector2 size = ChargeMeter.sizeDelta;
		MeterMaxWidth = size.x;
		MeterHeight = size.y;

		// Level is not yet complete.
		_levelComplete = false;

	}
	
	void Start () {

		// Get references to objects.
		GameObject Player = GameObject.Find("Player");
		GameObject Walls = GameObject.Find("Breakable Walls");

		// Get the amount of walls.
		WallCount = Walls.transform.childCount;

		// Get the player's controller.
		PlayerController = Player.GetComponent<RigidbodyFirstPersonController>();
	}

	void Update () {
		
		// Update the charge meter based on the player's charge level.
		float CLevel = PlayerController.ChargeLevel / PlayerController.movementSettings.TimeToChargeSurge;
		float NewWidth = Mathf.Lerp(0f,MeterMaxWidth,CLevel);
		ChargeMeter.sizeDelta = new Vector2(NewWidth,MeterHeight);

		// Hide the charge meter when the player isn't charing.
		Color NewColor = ChargeMeterImage.color;
		NewColor.a = Mathf.Lerp(0f,1f,CLevel);
		ChargeMeterImage.color = NewColor;

		// Update the timer
		float time = Time.time - StartTime;
		if (_levelComplete) {
			// Freeze the timer once the level is complete.
			time = TimeCompleted;
		}
		Timer.text = GetFormattedTime(time);
	}

	/// <summary>
	/// Minutes, seconds and hundredths: 75.456 s gives 01:15:45. Hours are not shown, so 3675 s
	/// reads 01:15:00.
	/// </summary>
	public static string GetFormattedTime(float t) {
		// Format seconds as minutes, seconds and hundredths.
		TimeSpan timeSpan = TimeSpan.FromSeconds(t);
		return string.Format("{0:D2}:{1:D2}:{2:D2}", Mathf.Clamp(timeSpan.Minutes,0,99),timeSpan.Seconds, timeSpan.Milliseconds/10);
	}

	private void OnDestroyLastWall() {
		// Update Walls Remaining text in HUD
		WallsLeft.text = "Finished!";
		// The elapsed time is frozen here, and Update shows this value from now on.
		TimeCompleted = Time.time - StartTime;
		_levelComplete = true;

		// If this time was the Player's new record,
		Scene scene = SceneManager.GetActiveScene();
		float oldRecord = GameManager.GetBestTimeForLevel(scene.name);

		// Compared with the stored best for this scene, or 6099.99 s if it has none.
		if (TimeCompleted < oldRecord) {
			// Enable the text object that displays "This is a new Record!"
			NewRecord.enabled = true;
			Timer.color = new Color(1f,1f,0.5f,1f);
		}
		else {
			// Enable the "You need score XX second(s) to get a new record!" text object
			// Display the length of time needed to get a new record.
			TimeToBeat.enabled = true;
			CurrentBestTime.enabled = true;

			// Get the formatted version of the current best time and display it in the text object.
			string sceneName = SceneManager.GetActiveScene().name;
			CurrentBestTime.text = GetFormattedTime(GameManager.GetBestTimeForLevel(sceneName));
		}

		// Display the total time.
		TotalTimer.text = GetFormattedTime(GameManager.GetTotalTime()+TimeCompleted);
		TotalTimer.enabled = true;

		// Advance levels after 5 seconds have passed.
		Invoke("FinishLevel",5f);
	}

	private void FinishLevel() {
		GameManager.CompleteLevel(SceneManager.GetActiveScene().name,TimeCompleted);
	}

}
