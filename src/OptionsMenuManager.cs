/*
 * Backs the options screen. Three sliders set music, sound-effect and voice levels on an audio
 * mixer, and each change is also written to PlayerPrefs under the keys the startup logo reads.
 * Close flushes PlayerPrefs to disk and hides the panel.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class OptionsMenuManager : MonoBehaviour {
	public AudioMixer mixer;

	public UnityEngine.UI.Slider musicSlider;
	public UnityEngine.UI.Slider sfxSlider;
	public UnityEngine.UI.Slider voSlider;

	void Start () {
		if (PlayerPrefs.HasKey("musVol")) {
			// The raw slider value is stored, not decibels, so it can go straight back onto the
			// slider.
			musicSlider.value = PlayerPrefs.GetFloat("musVol");
		}
		if (PlayerPrefs.HasKey("sfxVol")) {
			sfxSlider.value = PlayerPrefs.GetFloat("sfxVol");
		}
		if (PlayerPrefs.HasKey("voVol")) {
			voSlider.value = PlayerPrefs.GetFloat("voVol");
		}
	}

	/// <summary>
	/// 20 × log10 turns the slider value into mixer decibels, so 1 gives 0, 0.5 gives
	/// about -6 and 0 gives the mixer's floor of -80.
	/// </summary>
	public void SetMusicVolume(Slider slider) {
		mixer.SetFloat("musVol", Mathf.Log10(Mathf.Max(slider.value, 0.0001f)) * 20.0f);
		PlayerPrefs.SetFloat("musVol", slider.value);
	}
	public void SetSFXVolume(Slider slider) {
		mixer.SetFloat("sfxVol", Mathf.Log10(Mathf.Max(slider.value, 0.0001f)) * 20.0f);
		PlayerPrefs.SetFloat("sfxVol", slider.value);
	}
	public void SetVOVolume(Slider slider) {
		mixer.SetFloat("voVol", Mathf.Log10(Mathf.Max(slider.value, 0.0001f)) * 20.0f);
		PlayerPrefs.SetFloat("voVol", slider.value);
	}

	/// <summary>
	/// Opens the privacy policy page in the system browser.
	/// </summary>
	public void OpenPrivacyPolicy() {
        Application.OpenURL("https://www.studio.example/privacy-policy");
    }

    public void Close() {
		PlayerPrefs.Save();
		gameObject.SetActive(false);
	}
}
