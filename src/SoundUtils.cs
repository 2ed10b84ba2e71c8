/*
 * Keeps one shared instance that lazily creates a scene-surviving object holding one AudioSource
 * per sound id, with the clip loaded from Resources on first use. Sound effects are blocked by
 * isMute or deactivate, and a positive delay reschedules the same call through EasyTimer. Music is
 * tracked by id, so playMusic restarts only on a change. muteMusic stores the choice in
 * PlayerPrefs and stops or resumes the current track.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's sounds and music, each played by its clip (Resources, by its id) on its own AudioSource; it keeps
/// the player's choices (sound effects muted, music off: PlayerPrefs "disabledMusic").
/// </summary>
public class SoundUtils {

	public static SoundUtils instance = new SoundUtils();

	/// <summary>
	/// Each id is also the clip's path under Resources.
	/// </summary>
	public static string MUSIC = "music";
	public static string OPEN_GAME = "open_game";
	public static string MY_TURN = "my_turn";
	public static string ROLLING_DICES = "rolling_dices";
	public static string MOVE = "move";
	public static string CASH_IN = "cash_in";
	public static string COIN_DROP = "coin_drop";
	public static string FLIP_CARD = "flip_card";
	public static string SUBWAY = "subway";
	public static string MORTGAGE = "mortgage";
	public static string UNMORTGAGE = "unmortgage";
	public static string BUILD = "build";
	public static string SELL = "sell";
	public static string TORNADO = "tornado";
	public static string IMMUNITY = "immunity";
	public static string GAME_OVER = "game_over";
	public static string ACHIEVEMENT = "achievement";
	public static string SIRENE = "sirene";
	public static string JAIL_DOWN = "jail_down";
	public static string JAIL_UP = "jail_up";
	public static string OLYMPICS = "olympics";
	public static string LIGHTING = "lighting";
	public static string TRAP_SET = "trap_set";
	public static string BED_SET = "bed_set";
	public static string TRAP_OPEN = "trap_open";
	public static string TRAP_CLOSE = "trap_close";
	public static string STRATEGY_CARD_PLAYED = "strategy_card_played";
	public static string TRAC_WHEEL = "trac_wheel";
	public static string WHEEL_RESULT = "wheel_result";
	public static string SHOT_IN = "shot_in";
	public static string SHOOT_FIRE = "shoot_fire";
	public static string SHOOT_LUCK = "shoot_luck";

	public bool isMute = false;
	public bool hasMusic = true;
	public string music = string.Empty;
	bool active = true;
	GameObject player;
	readonly Dictionary<string, AudioSource> sources = new Dictionary<string, AudioSource>();

	// The sound's source, on an object kept across scenes (made again after the engine destroyed it).
	AudioSource source(string soundID) {
		if (player == null) {
			player = new GameObject("SoundUtils");
			Object.DontDestroyOnLoad(player);
			// The old sources died with the destroyed object, so clearing the map makes each id
			// get a new component.
			sources.Clear();
		}
		AudioSource s;
		// The first use of an id adds a source and loads its clip; later calls reuse it, so
		// playing the same sound again restarts that source instead of overlapping it.
		if (!sources.TryGetValue(soundID, out s)) {
			s = player.AddComponent<AudioSource>();
			s.clip = Resources.Load<AudioClip>(soundID);
			sources[soundID] = s;
		}
		return s;
	}

	// delay in seconds; volume -1 is the full volume.
	public void playSound(string soundID, float delay = 0, float volume = -1) {
		// When the timer fires it calls this method again, so mute and active are checked once
		// more at that moment.
		if (isMute || !active) return;
		if (delay > 0) {
			// The delay in seconds becomes milliseconds, e.g. 0.25 gives 250, and the repeated
			// call passes a delay of 0 so it plays at once.
			EasyTimer.SetTimeout(() => playSound(soundID, 0, volume), (int)(delay * 1000));
			return;
		}
		AudioSource s = source(soundID);
		// For example, -1 gives full volume 1, while 0.4 stays 0.4.
		s.volume = volume < 0 ? 1 : volume;
		s.Play();
	}

	public void playMusic(string musicID) {
		// Switching ids stops the old track first; the same id leaves it running.
		if (musicID != music) stopMusic();
		music = musicID;
		// With music off, the id is still stored, so muteMusic(false) can start it later.
		if (hasMusic && !source(music).isPlaying) source(music).Play();
	}

	public void stopMusic() {
		// Skipping the empty id avoids creating a source for it.
		if (music != string.Empty) source(music).Stop();
		music = string.Empty;
	}

	public void muteMusic(bool value) {
		hasMusic = !value;
		PlayerPrefs.SetInt("disabledMusic", value ? 1 : 0);
		if (music == string.Empty) return;
		if (value) source(music).Stop();
		else if (!source(music).isPlaying) source(music).Play();
	}

	public void mute(bool value) {
		isMute = value;
	}

	public void activate() {
		active = true;
	}

	public void deactivate() {
		active = false;
	}
}
