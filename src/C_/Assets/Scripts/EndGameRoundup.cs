using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EndGameRoundup : MonoBehaviour {

	[Tooltip("The amount of time it took to complete all levels.")]
	public Text TotalTime;

	[Tooltip("The amount of time it took to complete levels 1–4.")]
	public Text LevelOneTime,LevelTwoTime,LevelThreeTime,LevelFourTime;

	[Tooltip("The current best times for various achievement categories.")]
	public Text BestTime,BestTimeRunnerUp,BestTimeSecondRunnerUp;

	// Use this for initialization
	void Start () {
		
		// Retrieve the game data.
		float total = GameManager.GetTotalTime();
		Dictionary<string,float> levels = GameManager.GetLevelTimes();
		float[] GoldTimes = GameManager.GetBestTotalTimes();
		bool didGetMedal = false;

		// Determine whether they got the third, second or first place medal.
		Debug.LogFormat("Final time was {0}",total);
		// GoldTimes is ordered best first. Walking up from the last slot, every slot the total
		// beats, or that holds 0 or infinity, is passed. The loop stops at the first slot the
		// total doesn't beat.
		int i = GoldTimes.Length-1;
		for (; i>=0; --i) {
			float x = GoldTimes[i];
			if (total < x || x == 0f || x == float.PositiveInfinity) {
				Debug.LogFormat("You beat position {0}!",i);
				didGetMedal = true;
			}
			else {
				break;
			}
		}
		// If they got a medal, check which one.
		if (didGetMedal) {
			// i is the slot that stopped the loop, or -1, so i+1 is where the new time goes. With
			// 60, 90 and 120 and a total of 80, the loop stops at 0 and the total takes slot 1.
			++i;
			Debug.LogFormat("You came in {0}th place!",i);
			switch (i)
			{
				case 0:
					BestTime.color = new Color(1f,1f,0.5f);
					break;
				case 1:
					BestTimeRunnerUp.color = new Color(1f,1f,0.5f);
					break;
				case 2:
					BestTimeSecondRunnerUp.color = new Color(1f,1f,0.5f);
					break;
		}

			// Since their time is part of the leaderboard
			float[] NewGoldTimes = new float[GoldTimes.Length];
			print("New Best times are:");

			// Wrote all boards above their in the NewGoldTimes array.
			for (int j=0; j<3; ++j) {
				
				float time;
				if (j<i) {
					time = GoldTimes[j];
				}
				else if (j==i) {
					time = total;
				}
				else if (j>i && j<GoldTimes.Length) {
					time = GoldTimes[j-1];
				}
				else {
					// Skip LOWER boards because they will fall off the list.
					break;
				}

				if (time>0) {
					Debug.LogFormat("  {0}: {1}",j,time);
					NewGoldTimes[j] = time;
				}

			}

			GameManager.SetBestTotalTimes(NewGoldTimes);
			GoldTimes = GameManager.GetBestTotalTimes();
		}

		// convert to formatted sentences //
		TotalTime.text = PlayerHUDController.GetFormattedTime(total);
		// levels must hold all four level keys, or the dictionary lookup throws.
		LevelOneTime.text = PlayerHUDController.GetFormattedTime(levels["Level 1"]);
		LevelTwoTime.text = PlayerHUDController.GetFormattedTime(levels["Level 2"]);
		LevelThreeTime.text = PlayerHUDController.GetFormattedTime(levels["Level 3"]);
		LevelFourTime.text = PlayerHUDController.GetFormattedTime(levels["Level 4"]);
		BestTime.text = PlayerHUDController.GetFormattedTime(GoldTimes[0]);
		BestTimeRunnerUp.text = PlayerHUDController.GetFormattedTime(GoldTimes[1]);
		BestTimeSecondRunnerUp.text = PlayerHUDController.GetFormattedTime(GoldTimes[2]);

	}
}
