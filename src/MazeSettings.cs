/*
 * Holds the player's chosen character, maze size, basilisk speed and basilisk gaze as indexes into
 * inspector arrays, each with matching preview sprites. The Change methods step an index forward
 * and wrap to zero, the Set methods jump to a given index, and the Get methods read the value or
 * sprite at the current index. Lock saves all four indexes to PlayerPrefs and blocks changes until
 * Unlock. LoadSettings reads them back at startup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MazeSettings : MonoBehaviour {
	bool locked;

	/// <summary>
	/// This index starts at zero. CharSelectSprite uses the same index for its skins and names, so
	/// those arrays must have the same length as characters.
	/// </summary>
	int set_character;
	public Player[] characters;
	public CharSelectSprite spr_character;

	int set_mazeSize;
	public int[] mazeSizes;
	public Image img_mazeSize;
	public Sprite[] img_mazeSizes;

	int set_basSpeed;
	public float[] basSpeeds;
	public Image img_basSpeed;
	public Sprite[] img_basSpeeds;

	int set_basGaze;
	public float[] basGazes;
	public Image img_basGaze;
	public Sprite[] img_basGazes;

	public void LoadSettings() {
		if (PlayerPrefs.HasKey("Character")) {
			SetCharacter(PlayerPrefs.GetInt("Character"));
		}
		if (PlayerPrefs.HasKey("MazeSize")) {
			SetMazeSize(PlayerPrefs.GetInt("MazeSize"));
		}
		if (PlayerPrefs.HasKey("BasSpeed")) {
			SetBasSpeed(PlayerPrefs.GetInt("BasSpeed"));
		}
		if (PlayerPrefs.HasKey("BasGaze")) {
			SetBasGaze(PlayerPrefs.GetInt("BasGaze"));
		}
	}

	public void NextCharacter() {
		// Swaps are also refused while the preview is mid-swap, so a second click can't start a
		// new animation before the first one finishes.
		if (locked || !spr_character.CanSwap()) {
			return;
		}

		set_character++;
		if (set_character >= characters.Length) {
			set_character = 0;
		}
		spr_character.SetSprite(set_character, true);
	}

	public void PrevCharacter() {
		if (locked || !spr_character.CanSwap()) {
			return;
		}

		set_character--;
		if (set_character < 0) {
			set_character = characters.Length - 1;
		}
		spr_character.SetSprite(set_character, false);
	}

	public void SetCharacter(int i) {
		if (locked) { 
			return;
		}

		set_character = i;
		spr_character.SetSprite_NoAnim(set_character);
	}

	public Player GetCharacter() {
		return characters[set_character];
	}

	public int GetCharacterNo() {
		return set_character;
	}

	public void ChangeMazeSize() {
		if (locked) {
			return;
		}

		set_mazeSize++;
		if (set_mazeSize >= mazeSizes.Length) {
			set_mazeSize = 0;
		}
		img_mazeSize.sprite = img_mazeSizes[set_mazeSize];
	}

	public void SetMazeSize(int i) {
		if (locked) {
			return;
		}

		// The index is set one below the target so that ChangeMazeSize's increment lands on i,
		// wraps if needed and updates the image. Example: with three sizes, i of 2 becomes 1 and
		// then 2, while i of 3 wraps to 0.
		set_mazeSize = i - 1;
		ChangeMazeSize();
	}

	public int GetMazeSize() {
		return mazeSizes[set_mazeSize];
	}

	public Sprite GetMazeSizeImg() {
		return img_mazeSizes[set_mazeSize];
	}

	public void ChangeBasSpeed() {
		if (locked) {
			return;
		}

		set_basSpeed++;
		if (set_basSpeed >= basSpeeds.Length) {
			set_basSpeed = 0;
		}
		img_basSpeed.sprite = img_basSpeeds[set_basSpeed];
	}

	public void SetBasSpeed(int i) {
		if (locked) {
			return;
		}

		set_basSpeed = i-1;
		ChangeBasSpeed();
	}

	public float GetBasSpeed() {
		return basSpeeds[set_basSpeed];
	}

	public Sprite GetBasSpeedImg() {
		return img_basSpeeds[set_basSpeed];
	}

	public void ChangeBasGaze() {
		if (locked) {
			return;
		}

		set_basGaze++;
		if (set_basGaze >= basGazes.Length) {
			set_basGaze = 0;
		}
		img_basGaze.sprite = img_basGazes[set_basGaze];
	}

	public void SetBasGaze(int i) {
		if (locked) {
			return;
		}

		set_basGaze = i-1;
		ChangeBasGaze();
	}

	public float GetBasGaze() {
		return basGazes[set_basGaze];
	}

	public Sprite GetBasGazeImg() {
		return img_basGazes[set_basGaze];
	}

	public int GetDifficultyRating() {
		// Each index counts from zero, so the easiest combination rates 3 and every step up in any
		// setting adds one.
		return 3 + set_mazeSize + set_basGaze + set_basSpeed;
	}

	public Dictionary<string, object> GetSettingsDictionary() {
		var dictionary = new Dictionary<string, object>();
		// These values are reported counting from one, unlike the zero-based values that Lock
		// saves.
		dictionary.Add("Maze Size", set_mazeSize + 1);
		dictionary.Add("Basilisk Speed", set_basSpeed + 1);
		dictionary.Add("Basilisk Gaze", set_basGaze + 1);
		return dictionary;
	}

	public void Lock() {
		locked = true;
		PlayerPrefs.SetInt("Character", set_character);
		PlayerPrefs.SetInt("MazeSize", set_mazeSize);
		PlayerPrefs.SetInt("BasSpeed", set_basSpeed);
		PlayerPrefs.SetInt("BasGaze", set_basGaze);
	}

	public void Unlock() {
		locked = false;
	}
}
