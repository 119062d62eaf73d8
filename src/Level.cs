/*
 * Defines the playable levels and stores results. Awake clears the static level list and builds
 * three LevelData entries in order (tutorial, free destruction with a random seed, a 60-second
 * time trial), each with its tile names and an optional fixed opening sequence, then selects the
 * first. After a run, setLevelComplete saves the best score for the level and this run's hit count
 * per score type to PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//CONSTANCE of posible score-types (scores ordered like this aswell PlayerPref saving!)

public class Level : MonoBehaviour {
    /// <summary>
    /// The position in this array is the PlayerPrefs slot: car is saved as trackCountLast_0 and
    /// humanSoldier as trackCountLast_16, so reordering or inserting entries changes which saved
    /// value each type reads.
    /// </summary>
    public ScoringControl.e_type[] scoreTypes = new ScoringControl.e_type[] {
        ScoringControl.e_type.car,
        ScoringControl.e_type.carPizza,
        ScoringControl.e_type.carPinkCadillac,
        ScoringControl.e_type.carTaxi,
        ScoringControl.e_type.carAmbulance,
        ScoringControl.e_type.carCop,
        ScoringControl.e_type.carSoldier,
        ScoringControl.e_type.busSchool,
        ScoringControl.e_type.busSwat,
        ScoringControl.e_type.truck,
        ScoringControl.e_type.helicopter,
        ScoringControl.e_type.train,
        ScoringControl.e_type.tank,
        ScoringControl.e_type.building,
        ScoringControl.e_type.humanCivilian,
        ScoringControl.e_type.humanCop,
        ScoringControl.e_type.humanSoldier};

    public static Level instance;

    public static List<LevelData> levels = new List<LevelData>();

    public static LevelData level = null;
    static int lvlAddCount = 0;

    public static LevelGameOverData gameOverData = null;


    void Awake() {
        if (instance == null) {
            instance = this;
        }
        // Static fields outlive a scene reload, so they are reset here before the levels are
        // rebuilt.
        lvlAddCount = 0;
        level = null;
        levels = new List<LevelData>();
        initOnce();
    }

    public static void setLevel(int nr) {
        // Numbers at or beyond the list size leave the current level unchanged.
        if (nr < levels.Count) {
            level = levels[nr];
        }
        
    }

    //LEVEL DEFINITIONS
    public void initOnce() {
        levels = new List<LevelData>();

        //TUTORIAL
        LevelData lvl = addLevel("TUTORIAL", 2256, 0);
        lvl.setSubtitle("This guide will take you through/all the gameplay mechanics/");
        lvl.setShoe(0);
        lvl.setDistanceGoal(800);
        // Added with false, so it is reached only through the fixed sequence, as index 0 of the
        // tile-name list.
        lvl.addTile("tile_intro_1", false);
        lvl.addTile("tile_01");
        lvl.addTile("tile_03");
        lvl.addTile("tile_04");
        lvl.addTile("tile_07");
        lvl.setInitialFixedTileSequence(new int[] { 0 });

        //FREE DESTRUCTION (random seed)
        int randomSeed = UnityEngine.Random.Range(0, 3000);
        lvl = addLevel("DESTROY UNTIL YOU DROP", randomSeed, 0);
        lvl.setSubtitle("Free destruction mode/Come get some/Happy Hour");
        lvl.setShoe(0);
        lvl.addTile("tile_intro_1", false);
        lvl.addTile("tile_intro_3");
        lvl.addTile("tile_01");
        lvl.addTile("tile_02");
        lvl.addTile("tile_03");
        lvl.addTile("tile_04");
        lvl.addTile("tile_05");
        lvl.addTile("tile_06");
        lvl.addTile("tile_07");
        lvl.addTile("tile_08");
        lvl.addTile("tile_09");
        lvl.addTile("tile_10");
        lvl.addTile("tile_11");
        lvl.addTile("tile_15");
        lvl.addTile("tile_17");
        lvl.addTile("tile_18");
        lvl.addTile("tile_19");
        lvl.addTile("tile_20");
        lvl.addTile("tile_21");
        lvl.addTile("tile_30");
        lvl.addTile("tile_31");
        lvl.addTile("tile_32");
        lvl.addTile("tile_33");
        lvl.addTile("tile_34");
        lvl.addTile("tile_35");
        lvl.addTile("tile_36");

        //RANDOM START SEQUENCE (three different tiles)
        string[] startTiles = new string[] { "tile_03", "tile_04", "tile_07", "tile_01", "tile_intro_1", "tile_02", "tile_17", "tile_06", "tile_10", "tile_05", "tile_11", "tile_08", "tile_18", "tile_21", "tile_20", "tile_09", "tile_19", "tile_intro_3" };
        // Each pick is removed before the next, so the three opening tiles differ; every name here
        // is also added above, so IndexOf finds each.
        ArrayList candidates = new ArrayList(startTiles);
        string firstTile = (string)candidates[UnityEngine.Random.Range(0, candidates.Count)];
        candidates.Remove(firstTile);
        string secondTile = (string)candidates[UnityEngine.Random.Range(0, candidates.Count)];
        candidates.Remove(secondTile);
        string thirdTile = (string)candidates[UnityEngine.Random.Range(0, candidates.Count)];
        candidates.Remove(thirdTile);
        // These indices come from the tile-name list but are later used on the resolved tile list,
        // so they match only if every name resolves in parseAndLinkTiles.
        lvl.setInitialFixedTileSequence(new int[] {
            lvl.a_tempTilesAll.IndexOf(firstTile),
            lvl.a_tempTilesAll.IndexOf(secondTile),
            lvl.a_tempTilesAll.IndexOf(thirdTile) });

        //TIME TRIAL
        lvl = addLevel("TIME TRIAL", 2256, 60);
        lvl.setSubtitle("Destroy as much as possible within 60 seconds");
        lvl.setShoe(0);
        lvl.addTile("tile_intro_1", false);
        lvl.addTile("tile_02");
        lvl.addTile("tile_17");
        lvl.addTile("tile_06");
        lvl.addTile("tile_10");
        // Opens with tile_intro_1 (index 0), then tile_17 (index 2).
        lvl.setInitialFixedTileSequence(new int[] { 0, 2 });

        setLevel(0);
    }

    public LevelData addLevel(string title, int seed, int seconds) {
        LevelData lvl = new LevelData();
        lvl.levelNum = levels.Count;
        lvl.title = title.ToUpper();
        lvl.timeMax = seconds;
        lvl.seedVal = seed;

        levels.Add(lvl);
        lvlAddCount++;

        return lvl;
    }

    //GENERATOR
    public void disableTransform(Transform t) {
        // Children are gathered into a list before any Destroy call, then each child and finally t
        // itself is destroyed; Unity carries out Destroy at the end of the frame.
        List<GameObject> childs = new List<GameObject>();
        foreach (Transform child in t) {
            childs.Add(child.gameObject);
        }
        childs.ForEach(child => Destroy(child));
        Destroy(t.gameObject);
    }


    //SET LEVEL JUST COMPLETED
    public static void setLevelComplete(int nr) {
        ScoringControl _scoreControl = ScoringControl.instance;
        string _spefix = nr.ToString();

        //SAVE SCORE IF BIGGER THAN ARCHIVED VALUE
        string key = "score_" + _spefix;
        // GetInt returns 0 for a missing key, so the first completion stores its score and later
        // ones keep the larger of old and new.
        PlayerPrefs.SetInt(key, Mathf.Max(_scoreControl.scoreCount, PlayerPrefs.GetInt(key)));

        //SAVE TRACKSCORES
        int idx = 0;

        // Per-type counts are overwritten, not maxed, so they describe the last run only; a type
        // with no entry in a_typeHitCount is saved as 0.
        foreach (ScoringControl.e_type scoreType in instance.scoreTypes) {
            int score = 0;
            if (_scoreControl.a_typeHitCount[scoreType] != null) {
                score = (int) _scoreControl.a_typeHitCount[scoreType];
            }
            key = "trackCountLast_"+idx;
            PlayerPrefs.SetInt(key, score);
            idx++;
        }
    }
}
