/*
 * Plays the intro logo animation, applies the stored volume settings to the mixer at launch, and
 * then hands over to the main menu. Spine events named CanSkip and CannotSkip open and close a
 * window in which Submit plays the Skip animation and its sound, once only. The first animation
 * completion on the logo, from either the intro or Skip, activates the main menu and destroys this
 * object.
 */
using UnityEngine;
using UnityEngine.Audio;
using Spine.Unity;
using Spine;

public class DRANODORLogo : MonoBehaviour {
	public AudioMixer mixer;
	public GameObject mainMenu;

	SkeletonGraphic logo;
	AudioSource sfxSource;

	public AudioClip sfx_skip;

	bool canSkip;
	bool skipped;

	void Awake() {
		logo = GetComponentInChildren<SkeletonGraphic>();
		sfxSource = GetComponent<AudioSource>();
	}

	void Start() {
		if (PlayerPrefs.HasKey("musVol")) {
			// Turns the stored slider value into mixer decibels as 20 × log10. A value of
			// 0.5 gives about -6, 1 gives 0, and 0 gives the mixer's floor of -80.
			mixer.SetFloat("musVol", Mathf.Log10(Mathf.Max(PlayerPrefs.GetFloat("musVol"), 0.0001f)) * 20.0f);
		}
		// This uses the same conversion as the music volume, applied to the sound-effect and voice
		// groups.
		if (PlayerPrefs.HasKey("sfxVol")) {
			mixer.SetFloat("sfxVol", Mathf.Log10(Mathf.Max(PlayerPrefs.GetFloat("sfxVol"), 0.0001f)) * 20.0f);
		}
		if (PlayerPrefs.HasKey("voVol")) {
			mixer.SetFloat("voVol", Mathf.Log10(Mathf.Max(PlayerPrefs.GetFloat("voVol"), 0.0001f)) * 20.0f);
		}

		logo.AnimationState.Complete += LoadMainMenu;
		logo.AnimationState.Event += SetSkippable;
	}

	void Update() {
		if (Input.GetButtonDown("Submit") && !skipped && canSkip) {
			logo.AnimationState.SetAnimation(0, "Skip", false);
			sfxSource.Stop();
			sfxSource.clip = sfx_skip;
			sfxSource.Play();
			skipped = true;
		}
	}

	void SetSkippable(TrackEntry track, Spine.Event e) {
		if (e.Data.name == "CanSkip") {
			canSkip = true;
		} else if (e.Data.name == "CannotSkip") {
			canSkip = false;
		}
	}

	void LoadMainMenu(TrackEntry track) {
		mainMenu.SetActive(true);
		Destroy(gameObject);
	}
}
