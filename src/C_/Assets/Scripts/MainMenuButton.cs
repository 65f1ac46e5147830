/*
 * Button handlers that load the tutorial or title screen, or start a new run via GameManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuButton : MonoBehaviour {

    public void GoToTutorial(){
        GameManager.GoToLevel("Tutorial Stage");
	}

	public void StartNewGame() {
		GameManager.StartNewGame();
	}

	public void QuitGame() {
		GameManager.GoToLevel("Title Screen");
	}
}
