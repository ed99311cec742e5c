/*
 * Serializable record of one player's selections, score, gold, language and stat levels.
 */
using System.Collections.Generic;

[System.Serializable]
public class PlayerInfo
{
    public int charIndex;
    public int weaponIndex;
    public int effectIndex;

    public int highScore;
    public int gold;
    public string language = "KO";

    public int stat_damageLv;
    public int stat_jumpLv;
    public int stat_shieldLv;

    public int stat_goldPickLv;
    public int stat_goldEnemyLv;

    /// <summary>
    /// Each owned list starts with item 0, matching the zero default indexes, so a new player owns
    /// item 0 of each kind.
    /// </summary>
    public List<int> charList = new List<int>() { 0 };
    public List<int> weaponList = new List<int>() { 0 };
    public List<int> effectList = new List<int>() { 0 };

}
