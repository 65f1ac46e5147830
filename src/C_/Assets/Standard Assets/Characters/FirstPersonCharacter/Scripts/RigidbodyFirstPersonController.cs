using UnityEngine;

namespace UnityStandardAssets.Characters.FirstPerson {

	public class RigidbodyFirstPersonController : MonoBehaviour {

		[System.Serializable]
		public class MovementSettings {
			[Tooltip("Seconds of charging that power the player up.")]
			public float TimeToChargeSurge = 1f;
		}

		public MovementSettings movementSettings = new MovementSettings();

		// Seconds of charge so far.
		public float ChargeLevel;

		// How hard the player's view shakes.
		public float Shake;

		// How much of the shake fades each second.
		private const float ShakeFade = 0.5f;

		private Transform PlayerCamera;
		private Vector3 CameraRest;

		// Powered up enough to break a wall.
		public bool Charging {
			// Charge is capped at the surge time, so reaching it exactly counts as powered up.
			get { return ChargeLevel >= movementSettings.TimeToChargeSurge; }
		}

		void Start () {
			// Get the player's camera and where it rests.
			PlayerCamera = GetComponentInChildren<Camera>().transform;
			CameraRest = PlayerCamera.localPosition;
		}

		void Update () {
			// Charge up while the charge button is held, and lose it all when it's let go.
			if (Input.GetButton("Fire1")) {
				ChargeLevel = Mathf.Min(ChargeLevel + Time.deltaTime, movementSettings.TimeToChargeSurge);
			}
			else {
				ChargeLevel = 0f;
			}

			// Fade the shake out and shake the camera by it.
			Shake = Mathf.Max(Shake - ShakeFade * Time.deltaTime, 0f);
			// Once the shake reaches zero, the camera sits exactly at rest.
			PlayerCamera.localPosition = CameraRest + Random.insideUnitSphere * Shake;
		}
	}
}
