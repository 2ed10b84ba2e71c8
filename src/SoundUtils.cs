using UnityEngine;

/// <summary>
/// The game's sounds and music. Nothing is heard here; it keeps what plays and the player's
/// choices (sound effects muted, music off: PlayerPrefs "disabledMusic").
/// </summary>
public class SoundUtils {

	public static SoundUtils instance = new SoundUtils();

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

	public void playSound(string soundID, float delay = 0, float volume = -1) {
	}

	public void playMusic(string musicID) {
		music = musicID;
	}

	public void stopMusic() {
		music = string.Empty;
	}

	public void muteMusic(bool value) {
		hasMusic = !value;
		PlayerPrefs.SetInt("disabledMusic", value ? 1 : 0);
	}

	public void mute(bool value) {
		isMute = value;
	}

	public void activate() {
	}

	public void deactivate() {
	}
}
