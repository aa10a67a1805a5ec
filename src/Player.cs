/*
 * Controls the player character on the maze grid each frame. Update checks the current cell for
 * the basilisk, the exit and the key, then reads a direction from touch-and-drag, the on-screen
 * buttons or a held move, and hops one cell. Each successful hop counts down hopsToBasilisk. At
 * zero the light dims and the music fades, and once the dimming finishes each later hop tries to
 * spawn the basilisk a fixed distance ahead. Death and escape both start the maze's end-game
 * countdown, and the Escaped Spine event reports the win.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;
using Spine;
using DG.Tweening;

public class Player : GridHopper {
	public bool escaping;
	public float minTouchNDragDist;
	float separatorAngle;

	[HideInInspector] public int startDir;
	public bool moving;
	public int moveDir;
	public int curDir;
	public bool leftFoot;

	public bool hasKey;

	Basilisk basilisk;
	public int hopsToBasilisk;
	public int basiliskSpawnDis;
	public bool spawnedBasilisk;

	public Transform lightSource;
	public AudioSource src_light;
	public AudioClip sfx_light_fadeout;
	public AudioClip sfx_light_fadein;
	public float vol_light;
	public float normalLight;
	public float fadedLight;
	public float fadeTime;

	ParticleSystem sparkles;

	[SpineSlot] public string keySlot;
	[SpineAttachment(false, false, false, "keySlot")]
	public string keyImage;

	public float escapeDelay;

	public AudioClip sfx_StepRight;
	public AudioClip sfx_StepLeft;
	public float vol_steps;

	public float timeTaken;
	public int stepsTaken;
	public bool alive = true;

	protected override void Awake() {
		base.Awake();

		id = MazeValues.DIR_Player;

		sparkles = GetComponentInChildren<ParticleSystem>();
	}

	protected override void Start() {
		base.Start();
		// This is the angle of the screen diagonal above the horizontal, in degrees, used to split
		// drags into four sectors. Example: a 16:9 aspect gives atan(0.5625), about 29.4.
		separatorAngle = Mathf.Rad2Deg * Mathf.Atan(1 / Camera.main.aspect);

		basilisk = mazeObj.basilisk;

		// Clearing the key slot hides the key until it is picked up.
		sprite.Skeleton.SetAttachment(keySlot, null);
		sprite.AnimationState.Event += SpriteEvents;

		ChangeAnimation(startDir, "Idle");
		lightSource.DOScale(normalLight, fadeTime);
		PlaySFX(sfx_light_fadein, false, vol_light, src_light);
	}

	void Update () {
		if (mazeObj.pause) {
			return;
		}

		if (alive && !escaping) {
			timeTaken += Time.deltaTime;
		}

		// This check runs before the escape and key checks. Setting alive to false keeps this
		// branch, the timer and movement from running again.
		if (alive && mazeGrid[cellX,cellY].Contains(MazeValues.DIR_Basilisk)) {
			alive = false;
			ChangeAnimation(basilisk.forwardDir, "Ate");
			mazeObj.LoseMusic();
			lightSource.DOScale(0, fadeTime / 2.0f);
			sparkles.Stop();

			StartCoroutine(mazeObj.EndGameCountdown());
		}

		if (!escaping && hasKey && mazeGrid[cellX, cellY].Contains(MazeValues.DIR_Exit)) {
			escaping = true;
			ChangeAnimation(mazeObj.exit.side, "Escape");
			sparkles.Stop();
			sprite.skeleton.SetAttachment(keySlot, null);
			StartCoroutine(mazeObj.EndGameCountdown());
		}
		if (!hasKey && mazeGrid[cellX,cellY].Contains(MazeValues.DIR_Item)) {
			hasKey = true;
			mazeGrid[cellX, cellY].Remove(MazeValues.DIR_Item);
			sparkles.Play();
			sprite.skeleton.SetAttachment(keySlot, keyImage);
		}

		if (!CheckMoveDelayOver() || !alive || escaping) {
			return;
		}

		int triedDir = TouchNDrag();

		// Held buttons override a drag, and a held move from StartMoving overrides both.
		if (CnControls.CnInputManager.GetButton("Up")) {
			triedDir = MazeValues.DIR_U;
		} else if (CnControls.CnInputManager.GetButton("Down")) {
			triedDir = MazeValues.DIR_D;
		} else if (CnControls.CnInputManager.GetButton("Right")) {
			triedDir = MazeValues.DIR_R;
		} else if (CnControls.CnInputManager.GetButton("Left")) {
			triedDir = MazeValues.DIR_L;
		}

		if (moving) {
			triedDir = moveDir;
		}

		if (triedDir != 0) {
			curDir = triedDir;

			if (Hop(triedDir)) {
				stepsTaken++;

				if (!spawnedBasilisk) {
					if (hopsToBasilisk > 0) {
						hopsToBasilisk--;
						Debug.Log ("PLAYER: " + hopsToBasilisk + " hops till Basilisk appears!");

						if (hopsToBasilisk <= 0) {
							lightSource.DOScale(fadedLight, fadeTime);
							PlaySFX(sfx_light_fadeout, false, vol_light, src_light);
							mazeObj.FadeMusic();
						}
					} else {
						// This is an exact comparison, so a spawn is only tried once the dimming
						// tween has reached fadedLight.
						if (lightSource.localScale.x == fadedLight) {
							spawnedBasilisk = AttemptBasiliskSpawn(triedDir);
						}
					}
				}
			}

			triedDir = 0;
		}
	}
	

	public void StartMoving(int dir) {
		if (mazeObj.pause) {
			return;
		}

		if (dir == 1 || 
			(dir <= 8 && dir % 2 == 0)) {

			moveDir = dir;
			moving = true;
		} else {
			Debug.Log("ERROR - PLAYER: Tried to set nextDir to an invalid direction.");
		}
	}

	public void StopMoving(int dir) {
		// Movement stops only when the held direction itself is released, so letting go of an
		// older button doesn't cancel a newer one.
		if (moveDir == dir) {
			moving = false;
		}
	}

	public int TouchNDrag() {
		int dir = 0;

		if (Input.GetButton("Submit")) {
			Vector2 touchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Vector2 touchRelPos = touchPos - (Vector2)transform.position;
			if (touchRelPos.magnitude < minTouchNDragDist) {
				return 0;
			}

			// Atan alone gives -90 to 90, so the two left-hand quadrants are shifted by 180 to
			// cover the full -180 to 180 range. Example: an offset of (-1, 1) gives -45, then 135,
			// which falls in the Up sector on a 16:9 screen.
			float angle = Mathf.Rad2Deg * Mathf.Atan(touchRelPos.y / touchRelPos.x);
			if (touchRelPos.x < 0 && touchRelPos.y > 0)
				angle = 180 + angle;
			if (touchRelPos.x < 0 && touchRelPos.y < 0)
				angle = -180 + angle; 

			// The screen diagonals split the sectors: Right lies within separatorAngle either side
			// of zero, Up and Down run from there to 180 minus it, and Left takes the rest.
			if (angle < separatorAngle && angle >= -separatorAngle) {
				dir = MazeValues.DIR_R; 
			}
			else if (angle < 180 - separatorAngle && angle >= separatorAngle) {
				dir = MazeValues.DIR_U;
			}
			else if (angle < -separatorAngle && angle >= -180 + separatorAngle) {
				dir = MazeValues.DIR_D;
			}
			else {
				dir = MazeValues.DIR_L;
			}
		}

		return dir;
	}

	protected override void ChangeAnimation(int dir) {
		string footName;
		if (leftFoot) {
			footName = "Left";
			PlaySFX(sfx_StepLeft, true, vol_steps);
		} else {
			footName = "Right";
			PlaySFX(sfx_StepRight, true, vol_steps);
		}
		// The feet alternate, so consecutive hops swap between the left and right foot animations
		// and step sounds.
		leftFoot = !leftFoot;

		var animName = "Hop_" + footName + "Foot_" + MazeValues.DirName(dir);

		sprite.state.SetAnimation(0, animName, false);
		// Playback is scaled so the hop fits the move delay. Example: a moveDelay of 0.25 gives a
		// time scale of 4, so a one-second clip finishes in a quarter second.
		sprite.state.GetCurrent(0).TimeScale = 1f / moveDelay;
		sprite.Update(0f);

		ChangeAnimation(dir, "Idle");
	}
	
	void ChangeAnimation(int dir, string action) {
		string animName = string.Empty;
		if (action == "Escape") {
			string footName;
			if (leftFoot) {
				footName = "Left";
			} else {
				footName = "Right";
			}
			animName = action + "_" + footName + "Foot_" + MazeValues.DirName(dir);

			// The escape animation is queued with escapeDelay, using whichever foot the hop
			// alternation would use next.
			sprite.state.AddAnimation(0, animName, false, escapeDelay);
			sprite.Update(0f);
		} else if (action == "Ate") {
			animName = action + "_" + MazeValues.DirName(dir);

			// This is set rather than queued, so the eaten animation cuts in at once.
			sprite.state.SetAnimation(0, animName, false);
			sprite.Update(0f);
		} else if (action == "Idle") {

			animName = action + "_" + MazeValues.DirName(dir);

			sprite.state.AddAnimation(0, animName, true, 0f);
			sprite.Update(0f);
		}
	}

	bool AttemptBasiliskSpawn(int dir) {
		bool spawnCell = true;

		int spawnX = 0;
		int spawnY = 0;

		switch(dir) {
		case MazeValues.DIR_U:
			// The loop walks the cells between the player and the spawn point, and a closed cell
			// anywhere on that line cancels the spawn. Example: with a distance of 3, moving up
			// from (5, 8) checks (5, 7), (5, 6) and (5, 5) and spawns at (5, 5).
			for (int i=1; i <= basiliskSpawnDis && spawnCell; i++) {
				if (mazeGrid[cellX,cellY-i].Closed() == true) {
					spawnCell = false;
				}
			}
			if (spawnCell) {
				spawnX = cellX;
				spawnY = cellY - basiliskSpawnDis;
			}
			break;
		case MazeValues.DIR_D:
			for (int i=1; i <= basiliskSpawnDis && spawnCell; i++) {
				if (mazeGrid[cellX,cellY+i].Closed() == true) {
					spawnCell = false;
				}
			}
			if (spawnCell) {
				spawnX = cellX;
				spawnY = cellY + basiliskSpawnDis;
			}
			break;
		case MazeValues.DIR_R:
			for (int i=1; i <= basiliskSpawnDis && spawnCell; i++) {
				if (mazeGrid[cellX+i,cellY].Closed() == true) {
					spawnCell = false;
				}
			}
			if (spawnCell) {
				spawnX = cellX + basiliskSpawnDis;
				spawnY = cellY;
			}
			break;
		case MazeValues.DIR_L:
			for (int i=1; i <= basiliskSpawnDis && spawnCell; i++) {
				if (mazeGrid[cellX-i,cellY].Closed() == true) {
					spawnCell = false;
				}
			}
			if (spawnCell) {
				spawnX = cellX - basiliskSpawnDis;
				spawnY = cellY;
			}
			break;
		default:
			Debug.LogError("ERROR: Invalid direction given for Basilisk spawn.");
			return false;
		}

		if (!spawnCell) {
			return false;
		}

		if (!basilisk.gameObject.activeInHierarchy) {
			basilisk.gameObject.SetActive(true);
		}

		// The basilisk is placed facing the reverse of the player's direction, toward the player.
		basilisk.Teleport(spawnX, spawnY, MazeValues.GetReverseDirection(dir));

		lightSource.DOScale(normalLight, fadeTime);
		PlaySFX(sfx_light_fadein, false, vol_light, src_light);

		mazeObj.ChaseMusic();

		Debug.Log("PLAYER: Spawned Basilisk at " + spawnX + "x" + spawnY);

		return true;
	}

	void SpriteEvents(TrackEntry track, Spine.Event e) {
		if (e.Data.Name == "Escaped") {
			basilisk.PlayerEscaped();
			mazeObj.WinMusic();
		}
	}
}
