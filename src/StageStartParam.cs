/*
 * Bundles the settings a stage start carries between panels: sound and vibration options, costs,
 * deck, elixirs, bait, dungeon type and mode-specific data.
 */
using Zenrilin.Model;

public class StageStartParam
{
    public bool configBGM;
    public bool configSFX;
    public bool configVibrate;
    public int costNep;
    public int costTune;
    public DeckType deckType;
    public bool elixirHp;
    public bool elixirPower;
    public bool elixirShield;
    public bool elixirTime;
    public Bait bait;
    public DungeonType dungeonType;
    public bool hard;
    public RaidInfo raidInfo;
    public Stage stage;
    public bool tutorial;
    public TowerInTheSkyInformation towerInformation;
    public int joinCount;

    public enum DungeonType
    {
        NORMAL,
        ESSENCE,
        RAID,
        TOWER,
        ESSENCE_PRACTICE,
    }

    /// <summary>
    /// These properties read through to stage, deckType and bait. Their setters are empty, so
    /// assignments to them are dropped. ThemeNum and StageNum need stage to be non-null.
    /// </summary>
    public int ThemeNum { get { return stage.themeNum; } set { } }
    public int StageNum { get { return stage.stageNum; } set { } }
    public int CombatDeckNum { get { return (int)deckType; } set { } }
    /// <summary>
    /// With no bait, BaitNum reads 0.
    /// </summary>
    public int? BaitNum { get { return bait == null ? 0 : bait.baitNum; } set { } }
}
