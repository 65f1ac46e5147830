using UnityEngine;

public class MinimapCameraController : MonoBehaviour {

	private GameObject Player;  // Hero object

	// Use this for initialization
	void Start () {
		Player = GameObject.Find("Player");
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 playerPosition = Player.transform.position;
		// Follows the player on x and z but keeps its own height. It looks straight down and turns
		// with the player's yaw.
		transform.position = new Vector3(playerPosition.x,transform.position.y,playerPosition.z);
		transform.rotation = Quaternion.Euler(90f,Player.transform.rotation.eulerAngles.y,0f);
	}
}
