/*
 * Copies the bundled SQLite database from streaming assets into the persistent data folder, opens
 * a connection to the copy and serves typed rows from it. The row classes map table columns
 * through attributes; string columns that hold space-separated numbers are parsed in their setters
 * into ignored list or array properties as each row is filled. DatabaseHandler is a lazily created
 * singleton that survives scene loads; its Start runs Init, and every query needs the _connection
 * that Init opens. IsInitialized and initCallback report when that connection is ready. The
 * editing methods insert, delete and renumber levels and their objects in place, and on destroy
 * the connection is closed and the copy deleted.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using SQLite;
using System.Collections.Generic;
using System;

/// <summary>
/// Each level_data row becomes one Level; properties are matched to columns by their Column names,
/// not by declaration order.
/// </summary>
[Table("level_data")]
public class Level
{
    public Level ()
    {
    }

    [SQLite.Column("special_batteries")]public int SpecialBatteriesCount { get; set; }
    [SQLite.Column("gravity_force")]public float GravityForce {get; set;}
    [SQLite.Column("gravity_count")]public int GravityCount {get; set;}
    [SQLite.Column("spawn_interval")]public float SpawnInterval {get; set;}
    [SQLite.Column("sp_obj_speed")]public float SpawnObjectSpeed {get; set;}
    /// <summary>
    /// A null description is stored as an empty string, so readers of DescriptionRu and Description
    /// never see null.
    /// </summary>
    [SQLite.Column("description_ru")]public string DescriptionRu{ 
        get {
            return this._descRu;
        }
        set {
            if (value == null) {
                this._descRu = string.Empty;
            } else {
                this._descRu = value;
            }
        }
    }
    [SQLite.Column("description")]public string Description{ 
        get {
            return this._desc;
        }
        set {
            if (value == null) {
                this._desc = string.Empty;
            } else {
                this._desc = value;
            }
        }
    }
    [SQLite.Column("coin_bonus_count")]public int CoinBonusCount {get; set;}
    [SQLite.Column("bone_bonus_count")]public int BoneBonusCount {get; set;}
    private string _scoresTemp;
    /// <summary>
    /// Holds pairs of slot index and score; "2 150 5 300" gives Scores[2] = 150 and Scores[5] = 300
    /// with the other five slots 0, so every index must lie in 0..6.
    /// </summary>
    [SQLite.Column("scores")]public string scoresTemp {
        get { return _scoresTemp; }
        set {
            _scoresTemp = value;
            Scores = new int[7];
            for (int i = 0; i < Scores.Length; i++)
                Scores[i] = 0;
            if (value!=null){
                string[] items=value.Split(' ');
                // Stopping at Length - 1 means an odd trailing token without a partner is skipped
                // rather than read past the end.
                for (int i = 0; i < items.Length-1; i += 2)
                {
                    Scores [int.Parse (items [i])] = int.Parse (items [i + 1]);
                }
            }
        }
    }
    [SQLite.Column("three_stars_time")]public float ThreeStarsTime {get; set;}
    [SQLite.Column("two_stars_time")]public float TwoStarsTime {get; set;}
    private string _spawnsListTemp;
    /// <summary>
    /// Each token turns into one flag: "1 0 1" gives true, false, true, and any number other than 1
    /// gives false; null leaves the list empty.
    /// </summary>
    [SQLite.Column("spawn_objects")]public string spawnsListTemp {
        get { return _spawnsListTemp; }
        set {
            _spawnsListTemp = value;
            AvailableSpawns = new List<bool> ();
            if (value != null) {
                string[] items = value.Split (' ');
                foreach (string item in items) {
                    AvailableSpawns.Add (int.Parse (item) == 1 ? true : false);
                }
            }
        }
    }
    [SQLite.Column("id")]public int Id {get; set;}
    [SQLite.Column("bones_count")]public int BonesCount {get; set;}
    [SQLite.Column("bonus_count")]public int BonusesCount {get; set;}
    [SQLite.Column("gamesegment_id")]public int GameSegmentId {get; set;}
    [SQLite.Column("area_id")]public int AreaId{get; set;}
    [SQLite.Column("space_id")]public int SpaceId {get; set;}
    [SQLite.Column("bones_to_catch")]public int BonesToCatch {get; set;}
    [SQLite.Column("fuel_count")]public float FuelCount {get; set;}
    [SQLite.Column("fuel_speed_default")]public float FuelSpeedDefault {get; set;}
    [SQLite.Column("fuel_speed_move")]public float FuelSpeedMove {get; set;}
    [SQLite.Column("fuel_per_bone")]public float FuelPerBone{ get; set; }
    [SQLite.Column("rotate_area")]public int RotateArea {get; set;}
    private string _iconIdsTemp;
    /// <summary>
    /// Tokens are parsed in order into IconIds, so "4 9" gives [4, 9]; null leaves an empty list.
    /// </summary>
    [SQLite.Column("message_icon")]public string iconIdsTemp {
        get { return _iconIdsTemp; }
        set {       
            _iconIdsTemp = value;
            this.IconIds = new List<int> ();
            if (value != null) {
                string[] items = value.Split (' ');
                for (int i = 0; i < items.Length; i++) {
                    this.IconIds.Add (int.Parse (items [i]));
                }
            }
        }
    }
    /// <summary>
    /// Ignore keeps the ORM from treating the parsed lists as columns; they are filled only by the
    /// string setters.
    /// </summary>
    [Ignore]
    public List<int> IconIds { get; set;}
    [Ignore]
    public List<bool> AvailableSpawns { get; set;}

    [SQLite.Column("level_time")]public int LevelTime {get; set;}
    private string _prizesTemp;
    /// <summary>
    /// Tokens come in count-then-id pairs: "3 10 1 20" gives PrizeCounts [3, 1] and PrizeIds [10,
    /// 20], so the same index in both lists describes one prize.
    /// </summary>
    [SQLite.Column("prizes")]public string prizesTemp {
        get { return _prizesTemp; }
        set {
            _prizesTemp = value;
            this.PrizeCounts = new List<int> ();
            this.PrizeIds = new List<int> ();
            if (value != null) {
                string[] items = value.Split (' ');
                for (int i = 0; i < items.Length-1; i += 2) {
                    this.PrizeCounts.Add (int.Parse (items [i]));
                    this.PrizeIds.Add (int.Parse (items [i+1]));
                }
            }
            
        }
    }
    [Ignore]
    public List<int> PrizeCounts { get; set;}
    /// <summary>
    /// Scores is assigned only in the scoresTemp setter, which always makes seven slots.
    /// </summary>
    [Ignore]
    public int[] Scores { get; set;}

    [Ignore]
    public List<int> PrizeIds { get; set;}

    private string _descRu, _desc;
}

[Table("pregame_hints")]
public class PreGameHint
{
    public PreGameHint(){
    }
    [SQLite.Column("hint")]public string Hint {get; set;}
    [SQLite.Column("ru_hint")]public string RuHint{ get; set; }
}

/// <summary>
/// One rank_data row per rank value, describing spawn limits, speeds and the bonuses and spawn
/// kinds that the rank unlocks.
/// </summary>
[Table("rank_data")]
public class Rank
{
    public Rank(){
    }


    [SQLite.Column("time")]public int Time { get; set; }
    [SQLite.Column("bones_to_next_rank")]public int BonesToNextRank{ get; set; }
    [SQLite.Column("rank")]public int Index { get; set; }
    [SQLite.Column("bones_count")]public int BonesCount { get; set; }
    [SQLite.Column("bonuses_count")]public int BonusesCount { get; set; }
    private string _bonusesListTemp;
    /// <summary>
    /// Negative tokens are dropped and the rest are stored minus one, so "1 3 -1" gives [0, 2] and
    /// a 0 is kept as -1.
    /// </summary>
    [SQLite.Column("available_bonuses")]public string bonusesListTemp {
        get { return _bonusesListTemp; }
        set {
            _bonusesListTemp = value;
            AvailableBonuses = new List<int> ();
            string[] items = value.Split (' ');
            foreach (string item in items) {
                int res = int.Parse (item);
                if (res >= 0)
                    AvailableBonuses.Add (res - 1);
            }
        }
    }
    private string _spawnsListTemp;
    /// <summary>
    /// Same mapping as in Level: "1 0" gives true, false; the value has to be a space-separated
    /// list of integers.
    /// </summary>
    [SQLite.Column("available_spawn_objects")]public string spawnsListTemp{
        get { return _spawnsListTemp; }
        set {
            _spawnsListTemp = value;
            AvailableSpawns = new List<bool> ();
            string[] items = value.Split (' ');
            foreach (string item in items) {
                AvailableSpawns.Add (int.Parse (item) == 1 ? true : false);
            }
        }
    }
    [SQLite.Column("max_spawn_count")]public int SpawnCount {get; set;}
    [SQLite.Column("min_respawn_speed")]public float MinRespawnSpeed {get; set;}
    [SQLite.Column("max_objects_speed")]public float MaxObjectsSpeed {get; set;}
    [SQLite.Column("min_pause_spawn_speed")]public float MinPauseSpawnSpeed {get; set;}
    [SQLite.Column("max_rotation_speed")]public float MaxRotationSpeed {get; set;}
    [Ignore]
    public List<int> AvailableBonuses { get; set;}
    [Ignore]
    public List<bool> AvailableSpawns { get; set;}
}

[Table("shop_items")]
public class ShopItem {
    public ShopItem()
    {
    }
    [SQLite.Column("shop_type_id")]public int ShopTypeId { get; set; }
    [SQLite.Column("currency_id")]public int CurrencyId { get; set; }
    [SQLite.Column("name_ru")]public string RuName { get; set; }
    [SQLite.Column("description_ru")]public string RuDescription { get; set; }
    [SQLite.Column("from_level")]public int FromLevel { get; set; }
    [SQLite.Column("section_id")]public int SectionId { get; set; }
    private string _ids;
    /// <summary>
    /// Every token of the ids column becomes one entry of Items, so "4 7" gives [4, 7]; the value
    /// must be a list of integers.
    /// </summary>
    [SQLite.Column("ids")]public string Ids {
        get { return _ids; }
        set {
            _ids = value;
            Items = new List<int> ();
            string[] values = value.Split (' ');
            foreach (string item in values) {
                Items.Add (int.Parse (item));
            }
        }
    }
    [SQLite.Column("icon_name")]public string IconName { get; set; }
    [SQLite.Column("name")]public string Name { get; set; }
    [SQLite.Column("description")]public string Description { get; set; }
    [SQLite.Column("price")]public int Price { get; set; }

    [Ignore]
    public List<int> Items{ get; set; }
}


[Table("shop_upgrades")]
public class ShopUpgrade
{
    public ShopUpgrade ()
    {
    }
    [SQLite.Column("ru_name")]public string RuName{ get; set; }
    [SQLite.Column("rank")]public int Rank{ get; set; }
    [SQLite.Column("id")]public int Id{ get; set; }
    [SQLite.Column("icon_name")]public string IconName{ get; set; }
    [SQLite.Column("name")]public string Name{ get; set; }
    [SQLite.Column("level_count")]public int LevelCount{ get; set; }
    private string _priceValues;
    /// <summary>
    /// Prices receives one integer per token, in column order.
    /// </summary>
    [SQLite.Column("prices")]public string PriceValues{ 
        get { return _priceValues; }
        set {
            _priceValues = value;
            Prices = new List<int> ();
            string[] items = value.Split (' ');
            foreach (string item in items) {
                Prices.Add (int.Parse (item));
            }
        }
    }
    [Ignore]
    public List<int> Prices{ get; set; }
}

/// <summary>
/// One placed object per row, tied to a level and a type and given a position; the INSERT in
/// AddSpaceObject fills columns by position, so the table's column order has to be additional_data,
/// type_id, level_id, pos_x, pos_y, pos_z.
/// </summary>
[Table("spaceobject_data")]
public class SpaceObject
{
    public SpaceObject ()
    {
    }

    [SQLite.Column("additional_data")]public int AdditionalData{ get; set; }
    [SQLite.Column("type_id")]public int TypeId{ get; set; }
    [SQLite.Column("level_id")]public int LevelId{ get; set; }
    [SQLite.Column("pos_x")]public float X{ get; set; }
    [SQLite.Column("pos_y")]public float Y{ get; set; }
    [SQLite.Column("pos_z")]public float Z{ get; set; }
}

public class DatabaseHandler:MonoBehaviour
{
    /// <summary>
    /// Set only by the Instance getter, so a handler created some other way is not returned by
    /// Instance.
    /// </summary>
    private static DatabaseHandler _instance;
    /// <summary>
    /// The first access builds a new GameObject carrying the handler; Awake then keeps it across
    /// scene loads.
    /// </summary>
    public static DatabaseHandler Instance
    {
        get {
            if (_instance == null) {
                Debug.Log ("LOAD DATABASE HANDLER INSTANCE");
                _instance = new GameObject ().AddComponent<DatabaseHandler> ();
                _instance.name = "DatabaseHandlerInstance";
            }
            return _instance;
        }
    }

    /// <summary>
    /// The same name is used for the bundled file in streaming assets and for its copy in
    /// persistent data.
    /// </summary>
    private string _fileName = "gamedata";
    private SQLiteConnection _connection;
    private string _filePath;
    /// <summary>
    /// Becomes true only after EstablishConnection opens the database, and stays false if opening
    /// throws.
    /// </summary>
    public bool IsInitialized;

    /// <summary>
    /// Called once the connection opens; because Init runs from Start, assigning it right after
    /// first reading Instance is early enough.
    /// </summary>
    public Action initCallback;

    void Awake ()
    {
        DontDestroyOnLoad (this.gameObject);
    }

    /// <summary>
    /// Until this first Start runs, _connection is null and no query can be made.
    /// </summary>
    void Start ()
    {
        Init ();
    }

    public void Init ()
    {
        string connectionString = string.Empty;
        // The copy goes to the persistent data folder, which can be written on every platform,
        // while streaming assets may sit inside the package.
        _filePath = Application.persistentDataPath + "/" + _fileName;
        connectionString = Path.Combine (Application.persistentDataPath, _fileName);

        // Busy-waits until the bundled file is read, so the main thread blocks for the whole copy.
        // The streaming assets path is a jar URL on Android and a plain folder elsewhere.
        WWW loadDB = new WWW((Application.platform == RuntimePlatform.Android ? "" : "file://") + Application.streamingAssetsPath + "/" + _fileName);while(!loadDB.isDone){}
        // The copy is overwritten on every Init, so rows changed by the editing methods are
        // replaced by the bundled data the next time Init runs.
        File.WriteAllBytes (_filePath, loadDB.bytes);

        EstablishConnection ();
    }

    /// <summary>
    /// Unlike the other single-row getters, this one indexes the first row directly, so the caller
    /// must pass an id that has a row.
    /// </summary>
    public ShopItem GetShopItemData (int id)
    {
        List<ShopItem> result = new List<ShopItem> ();
        SQLiteCommand command = new SQLiteCommand (_connection);
        command.CommandText = "SELECT * FROM shop_items WHERE ids = @ind";
        command.Bind ("@ind", id);
        result = command.ExecuteQuery<ShopItem> ();
        return result [0];
    }

    public List<ShopItem> GetShopItemsData ()
    {
        List<ShopItem> result = new List<ShopItem> ();
        SQLiteCommand command = new SQLiteCommand (_connection);
        command.CommandText = "SELECT * FROM shop_items";
        result = command.ExecuteQuery<ShopItem> ();
        return result;
    }

    public List<ShopItem> GetShopItemsData (int type, int level)
    {
        List<ShopItem> result = new List<ShopItem> ();
        SQLiteCommand command = new SQLiteCommand (_connection);
        // Returns items of the type whose from_level is at or below the given level; level 5
        // yields items with from_level up to 5.
        command.CommandText = "SELECT * FROM shop_items WHERE shop_type_id = @ind AND @lind >= from_level";
        command.Bind ("@ind", type);
        command.Bind ("@lind", level);
        result = command.ExecuteQuery<ShopItem> ();
        return result;
    }

    public List<ShopUpgrade> GetShopUpgradesData ()
    {
        List<ShopUpgrade> result = new List<ShopUpgrade> ();
        SQLiteCommand command = new SQLiteCommand (_connection);
        command.CommandText = "SELECT * FROM shop_upgrades";
        result = command.ExecuteQuery<ShopUpgrade> ();
        return result;
    }

    public List<GameSegment> GetSegmentsData (int rank)
    {
        List<GameSegment> result = new List<GameSegment> ();
        SQLiteCommand command = new SQLiteCommand (_connection);
        command.CommandText = "SELECT * FROM game_segments WHERE rank = @ind";
        command.Bind ("@ind", rank);
        result = command.ExecuteQuery<GameSegment> ();
        return result;
    }

    /// <summary>
    /// Gives null rather than throwing when no segment has the id.
    /// </summary>
    public GameSegment GetSegmentData (int id)
    {
        List<GameSegment> result = new List<GameSegment> ();
        SQLiteCommand command = new SQLiteCommand (_connection);
        command.CommandText = "SELECT * FROM game_segments WHERE id = @ind";
        command.Bind ("@ind", id);
        result = command.ExecuteQuery<GameSegment> ();
        if (result.Count > 0)
            return result [0];
        else
            return null;
    }

    public List<Rank> GetRankData (int rank)
    {
        List<Rank> result = new List<Rank> ();
        SQLiteCommand command = new SQLiteCommand (_connection);
        command.CommandText = "SELECT * FROM rank_data WHERE rank = @ind";
        command.Bind ("@ind", rank);
        result = command.ExecuteQuery<Rank> ();
        return result;
    }

    public Level GetLevelData (int level_id)
    {
        List<Level> result = new List<Level> ();
        SQLiteCommand command = new SQLiteCommand (_connection);
        command.CommandText = "SELECT * FROM level_data WHERE id = @ind";
        command.Bind ("@ind", level_id);
        result = command.ExecuteQuery<Level> ();
        if (result.Count > 0)
            return result [0];
        else
            return null;
    }

    /// <summary>
    /// Runs the same query as GetLevelData and returns only the icon list that iconIdsTemp parsed,
    /// or null when the level is absent.
    /// </summary>
    public List<int> GetLevelIconId (int level_id)
    {
        List<Level> result = new List<Level> ();
        SQLiteCommand command = new SQLiteCommand (_connection);
        command.CommandText = "SELECT * FROM level_data WHERE id = @ind";
        command.Bind ("@ind", level_id);
        result = command.ExecuteQuery<Level> ();
        if (result.Count > 0)
            return result [0].IconIds;
        else
            return null;
    }

    public List<SpaceObject> GetLevelObjects (int level_id)
    {
        List<SpaceObject> result = new List<SpaceObject> ();
        SQLiteCommand command = new SQLiteCommand (_connection);
        command.CommandText = "SELECT * FROM spaceobject_data WHERE level_id = @ind";
        command.Bind ("@ind", level_id);
        result = command.ExecuteQuery<SpaceObject> ();
        return result;
    }

    /// <summary>
    /// Returns every object of that type on the level; GetLevelObject below runs the same query and
    /// keeps only the first row, or null.
    /// </summary>
    public List<SpaceObject> GetLevelObjects (int level_id, int type)
    {
        List<SpaceObject> result = new List<SpaceObject> ();
        SQLiteCommand command = new SQLiteCommand (_connection);
        command.CommandText = "SELECT * FROM spaceobject_data WHERE level_id = @ind AND type_id = @tind";
        command.Bind ("@ind", level_id);
        command.Bind ("@tind", type);
        result = command.ExecuteQuery<SpaceObject> ();
        return result;
    }

    public SpaceObject GetLevelObject (int level_id, int type_id)
    {
        List<SpaceObject> result = new List<SpaceObject> ();
        SQLiteCommand command = new SQLiteCommand (_connection);
        command.CommandText = "SELECT * FROM spaceobject_data WHERE level_id = @ind AND type_id = @tind";
        command.Bind ("@ind", level_id);
        command.Bind ("@tind", type_id);
        result = command.ExecuteQuery<SpaceObject> ();
        if (result.Count > 0)
            return result [0];
        else
            return null;
    }

    public List<Achievement> GetAchievementsData ()
    {
        List<Achievement> result = new List<Achievement> ();
        SQLiteCommand command = new SQLiteCommand (_connection);
        command.CommandText = "SELECT * FROM achievements";
        result = command.ExecuteQuery<Achievement> ();
        return result;
    }

    public List<PreGameHint> GetPreGameHintsData ()
    {
        List<PreGameHint> result = new List<PreGameHint> ();
        SQLiteCommand command = new SQLiteCommand (_connection);
        command.CommandText = "SELECT * FROM pregame_hints";
        result = command.ExecuteQuery<PreGameHint> ();
        return result;
    }

    //Editor
    public void AddSpaceObject (int additionalData, int typeId, int levelId, float x, float y, float z)
    {
        SQLiteCommand command = new SQLiteCommand (_connection);
        command.CommandText = "INSERT INTO spaceobject_data VALUES (@ad, @t, @lt, @x, @y, @z)";
        command.Bind ("@ad", additionalData);
        command.Bind ("@t", typeId);
        command.Bind ("@lt", levelId);
        command.Bind ("@x", x);
        command.Bind ("@y", y);
        command.Bind ("@z", z);
        command.ExecuteScalar<int> ();
    }

    public void DeleteLevelObjects (int levelId)
    {
        SQLiteCommand command = new SQLiteCommand (_connection);
        command.CommandText = "DELETE FROM spaceobject_data WHERE level_id = @ind";
        command.Bind ("@ind", levelId);
        command.ExecuteScalar<int> ();
    }

    /// <summary>
    /// Makes room for a new level at levelId: with levels 1..5, InsertLevel(3) moves objects and
    /// levels 3..5 to 4..6 and gives the new blank row id 3.
    /// </summary>
    public void InsertLevel (int levelId)
    {
        SQLiteCommand command = new SQLiteCommand (_connection);

        command.CommandText = "UPDATE spaceobject_data SET level_id = level_id + 1 WHERE level_id >= @ind";
        command.Bind ("@ind", levelId);
        command.ExecuteScalar<int> ();

        // The blank row is added before the shift; this relies on DEFAULT VALUES leaving its id
        // NULL, which the id >= comparison below never matches, so the new row is not moved.
        command.CommandText = "INSERT INTO level_data DEFAULT VALUES";
        command.ExecuteScalar<int> ();

        command.CommandText = "UPDATE level_data SET id = id + 1 WHERE id >= @ind";
        command.Bind ("@ind", levelId);
        command.ExecuteScalar<int> ();

        // Finally gives the still unnumbered row the freed id.
        command.CommandText = "UPDATE level_data SET id = @ind WHERE id IS NULL";
        command.Bind ("@ind", levelId);
        command.ExecuteScalar<int> ();
    }

    /// <summary>
    /// With levels 1..5, RemoveLevel(3) deletes level 3 and its objects, then renumbers 4 and 5 to
    /// 3 and 4 along with their objects.
    /// </summary>
    public void RemoveLevel (int levelId)
    {
        // Objects are deleted before the shift; doing it after would delete the objects of the
        // former level 4, which by then would also carry level id 3.
        DeleteLevelObjects (levelId);

        SQLiteCommand command = new SQLiteCommand (_connection);
        command.CommandText = "UPDATE spaceobject_data SET level_id = level_id - 1 WHERE level_id > @ind";
        command.Bind ("@ind", levelId);
        command.ExecuteScalar<int> ();

        command.CommandText = "DELETE FROM level_data WHERE id = @ind";
        command.Bind ("@ind", levelId);
        command.ExecuteScalar<int> ();

        command.CommandText = "UPDATE level_data SET id = id - 1 WHERE id > @ind";
        command.Bind ("@ind", levelId);
        command.ExecuteScalar<int> ();
    }

    /// <summary>
    /// Closes the connection and deletes the copied file, so the next Init starts from a fresh
    /// copy.
    /// </summary>
    private void DropConnection ()
    {
        if (_connection != null)
            _connection.Close ();
        _connection = null;
        File.Delete (_filePath);
    }

    /// <summary>
    /// On SQLiteException the message is only logged, which leaves IsInitialized false and
    /// initCallback uncalled.
    /// </summary>
    private void EstablishConnection ()
    {
        try {
            _connection = new SQLiteConnection (_filePath);
            if (_connection == null)
                return;

            IsInitialized = true;
            if (initCallback != null)
                initCallback ();
        } catch (SQLiteException ex) {
            Debug.Log (ex.Message);
        }
    }

    /// <summary>
    /// Same copy-then-connect step as Init, but reads the given path inside a coroutine so the main
    /// thread is not blocked.
    /// </summary>
    private void GetIOSLocalFile (string path)
    {
        StartCoroutine (LoadIOSLocalContent (path));
    }

    private IEnumerator LoadIOSLocalContent (string path)
    {
        WWW loadDB = new WWW ("file://" + path);
        yield return loadDB;
        File.WriteAllBytes (_filePath, loadDB.bytes);
        EstablishConnection ();
    }

    /// <summary>
    /// Runs when the handler's GameObject is destroyed, for example when the application quits.
    /// </summary>
    void OnDestroy ()
    {
        DropConnection ();
    }

}
