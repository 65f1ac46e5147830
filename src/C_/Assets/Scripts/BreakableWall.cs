using UnityEngine;
using UnityStandardAssets.Characters.FirstPerson;

public class BreakableWall : MonoBehaviour {

	public float Health = 100;
	public GameObject Debris;
	public GameObject Sheetrock;
	private RigidbodyFirstPersonController playerController;
	private BattleCry playerBattleCry;
	private ParticleSystem particleSystem;
	private AudioSource audio;

	void Start() {
		// Get reference to the player.
		GameObject player = GameObject.Find("Player");

		// Get the player's controller.
		playerController = player.GetComponent<RigidbodyFirstPersonController>();
		playerBattleCry = player.GetComponent<BattleCry>();

		// Get the player's attached Particle System.
		particleSystem = player.GetComponentInChildren<ParticleSystem>();
		audio = GetComponent<AudioSource>();
	}

	/// <summary>
	/// Only the object tagged Player, hitting while charging, breaks the wall. A slow touch leaves
	/// it standing.
	/// </summary>
	void OnCollisionEnter(Collision collision) {
		// Only cause the wall to break if the player is powered up enough.
		if(collision.gameObject.tag == "Player" && playerController.Charging) {
			playerController.Shake = 0.175f;
			// Breaking through keeps a quarter of the charge, so 2.0 drops to 0.5.
			playerController.ChargeLevel *= 0.25f;

			playerBattleCry.RandomBattleCry();

			Explode(collision.gameObject.transform.position,collision.relativeVelocity);

		}
	}

	void Explode(Vector3 explosionOrigin, Vector3 explosionDirection) {

		// Start playing Particle System on the player
		particleSystem.Play();

		// Decrement wall counter in the HUD.
		PlayerHUDController.DestroyWall();

		// Break this wall into a grid of debris blocks sized by the sheetrock and wall scale.
		int height = Mathf.FloorToInt(Sheetrock.transform.localScale.y);
		// Sheetrock scale y 3.7 and z 2.2 floor to 3 and 2. A wall scale of 1.5 then gives 4 rows
		// and 3 columns.
		int width = Mathf.FloorToInt(Sheetrock.transform.localScale.z);
		height = Mathf.FloorToInt(height * transform.localScale.y);
		width = Mathf.FloorToInt(width * transform.localScale.z);
		for (int x=0; x<height; ++x) {
			for (int y=0; y<width; ++y) {

				// Offset of this block from the wall's position.
				float pX = 0.5f + x;
				// Columns are centred on the wall's z: width 3 gives offsets -1, 0 and 1. Rows
				// start half a unit up.
				float pY = 0.5f + y - width*0.5f;

				// Cubes start at pX,pY
				Vector3 d = new Vector3(0f, pX, pY);
				GameObject debrisBlock = Instantiate(Debris, transform.position + d, Quaternion.identity);
				// Debris is parented to the wall's parent, not the wall, so it outlives the wall's
				// Destroy below.
				debrisBlock.transform.parent = transform.parent;

				Rigidbody debrisBody = debrisBlock.GetComponent<Rigidbody>();

				// Explode outwards from center of wall.
				debrisBody.AddExplosionForce(100f,explosionOrigin,10f,2f);

				// Apply more force based off of the player's direction.
				debrisBody.AddForce(explosionDirection* 0.0625f,ForceMode.Impulse);

				// Add random spinning motion to the individual pieces.
				debrisBody.AddRelativeTorque(Random.insideUnitSphere,ForceMode.Impulse);
			}	
		}
		// With its collider off, the wall gets no further hits and can't explode again while its
		// sound plays.
		GetComponent<Collider>().enabled = false;
		audio.Play();

		// Destroy all children!
		for (int c=0; c<transform.childCount; ++c) {
			Destroy(transform.GetChild(c).gameObject);
		}

		// Tell Unity to destroy this object once the audio clip has finished.
		Destroy(gameObject,audio.clip.length);
	}

}
