/*
 * SQLite row describing one game segment: directions count, rank, timing, spawn types and music.
 * Two integer columns are mirrored into bool flags by their setters. SetPercents and CheckPercent
 * place the segment in a slice of a probability range so a random draw can pick it.
 */
using SQLite;
using UnityEngine;

[Table("game_segments")]
public class GameSegment
{
    [Column("directions_count")]
    public int DirectionsCount { get; set; }

    [Column("id")]
    public int Id { get; set; }

    [Column("rank")]
    public int Rank { get; set; }

    [Column("probability")]
    public float Probability { get; set; }

    [Column("time")]
    public float Time { get; set; }

    private int _bonesTemp;
    [Column("create_bones")]
    public int bonesTemp
    {
        get { return _bonesTemp; }
        // Only 1 sets the flag; 0 or any other value clears it, and the flag is refreshed whenever
        // the column is assigned.
        set { _bonesTemp = value; CreateBonesFlag = value == 1 ? true : false; }
    }

    private int _bonusesTemp;
    [Column("create_bonuses")]
    public int bonusesTemp
    {
        get { return _bonusesTemp; }
        set { _bonusesTemp = value; CreateBonusesFlag = value == 1 ? true : false; }
    }

    [Column("spawn_multiplier_type")]
    public int SpawnMultiplier { get; set; }

    [Column("spawn_shoot_type")]
    public int SpawnShoot { get; set; }

    [Column("spawn_type")]
    public int Spawn { get; set; }

    [Column("music_id")]
    public int MusicId { get; set; }

    [Ignore]
    public bool CreateBonesFlag { get; set; }
    [Ignore]
    public bool CreateBonusesFlag { get; set; }

    private float _lowPercent;
    private float _highPercent;

    /// <summary>
    /// Callers must chain segments so each low is the previous high; with probabilities 0.3 and 0.7
    /// the slices are [0, 0.3) and [0.3, 1.0).
    /// </summary>
    public void SetPercents(float low)
    {
        _lowPercent = low;
        _highPercent = low + Probability;
    }

    public bool CheckPercent(float p)
    {
        // Half-open: p equal to the high bound falls into the next slice.
        if (p >= _lowPercent && p < _highPercent)
        {
            return true;
        }
        return false;
    }
}
