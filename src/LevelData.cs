/*
 * Holds one level's settings and produces its tile order. Tiles are recorded by name with addTile,
 * then parseAndLinkTiles resolves them to CmpTileSet components under a parent transform and
 * destroys every child the level does not use. init restarts a seeded generator so the same
 * seedVal replays the same order, and getNextTileSeeded hands out the fixed opening tiles first
 * and random unused seeding tiles afterwards, keeping stop tiles apart.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LevelData {
    public int timeMax, levelNum, shoeNr, threeStarsScore, threeStarsTime, seedVal, seedStep, leaderBoardId;
    public float timeStart;
    /// <summary>
    /// Created only by init, which must run before getNextTileSeeded goes past the fixed opening
    /// sequence.
    /// </summary>
    System.Random seed;
    public string title = "";
    public bool unlocked;
    public int starsNum;
    public string[] subtitles = "".Split('/');
    /// <summary>
    /// Recent stop-tile counter, kept between 0 and m_StopTileNumSep.
    /// </summary>
    int m_StopTileLastCount = 0;
    int m_StopTileNumSep = 3;

    //DESTROY/AVOID/PROTECT
    public Hashtable a_destroy = new Hashtable();
    public Hashtable a_avoid = new Hashtable();
    public Hashtable a_protect = new Hashtable();

    //DISTANCE
    public int distanceGoal = -1;

    //TILES
    public ArrayList a_tilesAll = new ArrayList();
    public ArrayList a_tilesSeed = new ArrayList();
    int[] a_tilesInitialSeq = new int[]{};

    public ArrayList a_tempTilesAll = new ArrayList();
    ArrayList a_tempTilesSeed = new ArrayList();
    /*NEW STYLE*/
    public LevelData() { }


    //SET SUBTITLE
    public void setSubtitle(string lines) {
        // Each '/' starts a new entry, e.g. "Free destruction mode/Come get some/Happy Hour" gives
        // three.
        subtitles = lines.Split('/');
    }


    //SET DESTROY/AVOID/PROTECT
    public void setDestroy(ScoringControl.e_type type, int num) {
        a_destroy[type] = num;
    }
    public void setAvoid(ScoringControl.e_type type, int num) {
        a_avoid[type] = num;
    }
    public void setProtect(ScoringControl.e_type type, float moveSpeed) {
        a_protect[type] = moveSpeed;
    }


    //DISTANCE
    public void setDistanceGoal(int dist) {
        distanceGoal = dist;
    }


    //SET SHOES (FOR FUN)
    public void setShoe(int nr) {
        shoeNr = nr;
    }


    //ADD TO COLLECTION
    public void addTile(string GO_name) {
        addTile(GO_name, true);
    }
    /// <summary>
    /// A tile added with useForSeeding false is never a random pick; it appears only through the
    /// fixed opening sequence.
    /// </summary>
    public void addTile(string GO_name, bool useForSeeding) {
        a_tempTilesAll.Add(GO_name);
        if (useForSeeding) {
            a_tempTilesSeed.Add(GO_name);
        }
    }
    public void parseAndLinkTiles(Transform tilesNodes) {
        //CREATE 
        for (int i = 0; i < a_tempTilesAll.Count; i++) {
            // Names with no matching child or no CmpTileSet are skipped, which shifts later
            // indices of a_tilesAll relative to a_tempTilesAll.
            Transform _t = tilesNodes.FindChild((string) a_tempTilesAll[i]);
            if (_t != null) {
                CmpTileSet _tile = _t.GetComponent<CmpTileSet>();
                if (_tile != null) {
                    a_tilesAll.Add(_tile);
                }
            }
        }
        //CREATE (for seeding only)
        for (int i = 0; i < a_tempTilesSeed.Count; i++) {
            Transform _t = tilesNodes.FindChild((string)a_tempTilesSeed[i]);
            if (_t != null) {
                CmpTileSet _tile = _t.GetComponent<CmpTileSet>();
                if (_tile != null) {
                    a_tilesSeed.Add(_tile);
                }
            }
        }

        //DESTROY AND CLEAN UP NODES
        List<Transform> _tileNodesUnused = new List<Transform>();
        int childCount = tilesNodes.childCount;
        for (int i = 0; i < childCount; i++) {
            Transform child = tilesNodes.GetChild(i);
            if (child.name.IndexOf("tile_") == -1) {
                _tileNodesUnused.Add(child);
            } else {
                if (a_tempTilesAll.IndexOf(child.name) == -1) {
                    _tileNodesUnused.Add(child);
                }
            }
        }

        foreach (Transform child in _tileNodesUnused) {
            Level.instance.disableTransform(child);
        }

    }

    //GO ONLY THIS SEQUENCE FIRST!
    public void setInitialFixedTileSequence(int[] sequence) {
        a_tilesInitialSeq = sequence;
    }
  
    /*NEW STYLE*/
    public void init() {
        seedStep = 0;
        m_StopTileLastCount = 0;
        //RESET SEED
        seed = new System.Random(seedVal);
    }

    //TILE LIBRARY
    public CmpTileSet[] getTileLib() {
        CmpTileSet[] _lib = new CmpTileSet[a_tilesAll.Count];

        for (int i = 0; i < a_tilesAll.Count; i++) {
            _lib[i] = (CmpTileSet)a_tilesAll[i];
        }
        return _lib;
    }

    //NEXT TILE SEED
    public CmpTileSet getNextTileSeeded(ArrayList a_tilesUse) {
        //IF INITIAL ORDER
        CmpTileSet _t = null;

        //AVAIABLE TILES
        ArrayList _avaiable = new ArrayList();
        // Candidates are the seeding tiles minus those in use, and minus every stop tile while the
        // counter is above zero.
        _avaiable.AddRange(a_tilesSeed);

        //SEARCH NOT USED TILES (REMOVE)
        for (int i = 0; i < a_tilesUse.Count; i++) {
            if (_avaiable.Contains(a_tilesUse[i])) {
                _avaiable.Remove(a_tilesUse[i]);
            }
        }
        //IS STOP TILE (REDUCE SPAWN, MAKE SURE NO DOUBLE STOP)
        if (m_StopTileLastCount > 0) {
            ArrayList _temp = new ArrayList();
            foreach (CmpTileSet t in _avaiable) {
                if (t.isStopTile) {
                    _temp.Add(t);
                }
            }
            foreach (CmpTileSet t in _temp) {
                _avaiable.Remove(t);
            }
        }

        //GET NEXT TILE
        if (seedStep < a_tilesInitialSeq.Length) {
            _t = (CmpTileSet) a_tilesAll[a_tilesInitialSeq[seedStep]];
        } else if (_avaiable.Count > 0) {
            _t = (CmpTileSet) _avaiable[seed.Next(0, _avaiable.Count)];
        }

        //MARK COUNTER
        if (_t != null) {
            if (_t.isStopTile) {
                m_StopTileLastCount++;
            } else {
                m_StopTileLastCount--;
            }

            m_StopTileLastCount = Mathf.Max(0, m_StopTileLastCount);
            m_StopTileLastCount = Mathf.Min(m_StopTileNumSep, m_StopTileLastCount);
        }
        //RETURN
        seedStep++;
        return _t;
    }
   

}
