/*
 * Plays a random voice clip and shows the talk-bubble particle effect using the material at the
 * same index.
 */
using UnityEngine;

public class BattleCry : MonoBehaviour {

	public AudioClip[] Clips;
	public Material[] TalkBubbles;
	private AudioSource audio;
	public ParticleSystem TalkBubblesSystem;
	public AudioSource m_AudioSource;
	private ParticleSystemRenderer TalkBubbleRenderer;

	// Use this for initialization
	void Start () {
		TalkBubbleRenderer = TalkBubblesSystem.GetComponent<ParticleSystemRenderer>();
	}
	
	public void RandomBattleCry () {
		// Integer Random.Range excludes the upper bound; the same i indexes TalkBubbles, so it
		// needs at least Clips.Length entries.
		int i = Random.Range(0,Clips.Length);
		var clip = Clips[i];

		// Play a random voice.
		m_AudioSource.clip = clip;
		m_AudioSource.Play();

		// Play a corresponding talk cloud.
		var material = TalkBubbles[i];
		TalkBubbleRenderer.material = material;
		TalkBubblesSystem.Play();

	}

}
