/*
 * Holds four sound clips, which Scene assigns; Awake stores this object as Instance.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour {
	public static AudioManager Instance;

	public AudioClip jump;
	public AudioClip die;
	public AudioClip skill;
	public AudioClip get;

	void Awake() {
		Instance = this;
	}
}
