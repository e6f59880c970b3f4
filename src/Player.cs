/*
 * Static properties keep the player's faction, games-played count and last game result as ints in
 * PlayerPrefs, reading them fresh on every access with 0 as the default.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    private const string FACTION_KEY = "player.faction";
    private const string GAME_PLAYED_KEY = "player.statistics.game.count";
    private const string LAST_GAME_RESULT_KEY = "player.statistics.game.result";

    public static int gamesPlayed
    {
        get { return PlayerPrefs.GetInt(GAME_PLAYED_KEY, 0); }
        set { PlayerPrefs.SetInt(GAME_PLAYED_KEY, value); }
    }

    public static bool lastGameResult
    {
        // Any positive stored value reads as true, and writes store 1 or 0.
        get { return PlayerPrefs.GetInt(LAST_GAME_RESULT_KEY, 0) > 0; }
        set { PlayerPrefs.SetInt(LAST_GAME_RESULT_KEY, value ? 1 : 0); }
    }

    public static int faction
    {
        get { return PlayerPrefs.GetInt(FACTION_KEY, 0); }
        set { PlayerPrefs.SetInt(FACTION_KEY, value); }
    }
}
