/*
 * Streams the level's tiles along z as the view moves. reset puts every tile of the given level
 * into a free pool, and update, given a front and a rear clip position, adds at most one tile past
 * the front and recycles at most one behind the rear per call. Added tiles are chained end to end:
 * each is placed at m_clipZReachA and moves that reach forward by its length. Level.level must be
 * set and initialized before the first tile is added.
 */
using UnityEngine;
using System;
using System.Collections;

/*MONO*/
public class LevelGenerator : MonoBehaviour {
    //SINGLETON
    public static LevelGenerator instance;

    //GAMEOBJ
    public GameObject tilesObjs;

    //ARRAY OF TRAPS
    public CmpTrap[] traps;

    //CLIP-POSITION (moves with us, loads/unloads terrain)
    static float m_clipZReachA = -300f;
    /// <summary>
    /// m_clipZReachB is the smallest end z of the tiles in use, with 0 meaning no tile placed yet.
    /// </summary>
    static float m_clipZReachB = 0f;

    //OTHER
    static CmpTileSet[] m_tilesLib;

    //ARRAYS
    static ArrayList m_tilesUse = new ArrayList();
    static ArrayList m_tilesFree = new ArrayList();


    void Start() {
        //SINGLETON
        instance = this;

        //ADD NODES
        int tilesCount = 0;
        for (int i=0; i<tilesObjs.transform.childCount; i++) {
            if (tilesObjs.transform.GetChild(i).name.IndexOf("tile") != -1) {
                tilesCount++;
            }
        }
    }


    /// <summary>
    /// Must run before update: it fills m_tilesLib and the free pool from lvl, initializing and
    /// clearing each tile, and resets both reaches to 0.
    /// </summary>
    public void reset(LevelData lvl) {
        //POSITION
        tilesObjs.transform.position = new Vector3(0f, 0f, 0f);
        m_clipZReachA = 0f;
        m_clipZReachB = 0f;
        
        //SET LEVEL TILES
        m_tilesLib = lvl.getTileLib();
        for (int i = 0; i < m_tilesLib.Length; i++) {
            m_tilesLib[i].initOnce();
        }

        //SET ARRAYS
        m_tilesUse = new ArrayList();
        m_tilesFree = new ArrayList();

        //RESET TILES ARRAY
        for (int i = 0; i < m_tilesLib.Length; i++) {
            m_tilesLib[i].clear();
            m_tilesFree.Add(m_tilesLib[i]);
        }
    }

    public static void update(float clipZPosA, float clipZPosB) {
        // Nothing happens until Constants.initialized; each call adds and removes at most one
        // tile, so a large jump in clip position is caught up over several calls.
        if (Constants.initialized) {
            //ADD?
            if (clipZPosA > m_clipZReachA) {
                addTile();
                AchievementsControl.updateTileBlock();
            }
            //REMOVE?
            if (clipZPosB > m_clipZReachB) {
                removeTile();    
            }
        }
    }

    /*ADD*/
    static void addTile() {
        // Level.level supplies the choice and drops in-use tiles from its random picks; a null
        // result is only logged.
        if (m_tilesFree.Count > 0) {
            //NEW TILE
            CmpTileSet tile = Level.level.getNextTileSeeded(m_tilesUse);
            if (tile != null) {
                //MANAGE ARRAYS
                m_tilesFree.Remove(tile);
                m_tilesUse.Add(tile);
                //RESET VALUES
                tile.transform.position = new Vector3(0f, 0f, m_clipZReachA);
                tile.init();
                //SET NEW CLIP-REACH
                m_clipZReachA = tile.transform.position.z + tile.length;
                if (m_clipZReachB == 0f) {
                    m_clipZReachB = m_clipZReachA;
                }
            }
            else
                Debug.Log("TILE = NULL");
        }
    }
    /*REMOVE*/
    static void removeTile() {
        // At least one tile stays in use.
        if (m_tilesUse.Count > 1) {
            //REMOVE LAST
            int _saveIdx = 0;
            float _saveZ = 0f;
            // Finds the tile whose end z is smallest, the first one on ties, and recycles it.
            for (int i = 0; i < m_tilesUse.Count; i++) {
                CmpTileSet tile = (CmpTileSet)m_tilesUse[i];
                float _curZ = tile.transform.position.z + tile.length;
                if (i == 0) {
                    _saveIdx = 0;
                    _saveZ = _curZ;
                } else {
                    if (_curZ < _saveZ) {
                        _saveZ = _curZ;
                        _saveIdx = i;
                    }
                }
            }
            //REMOVE LOWEST TILE
            CmpTileSet _tile = (CmpTileSet) m_tilesUse[_saveIdx];
            m_tilesUse.RemoveAt(_saveIdx);
            m_tilesFree.Add(_tile);
            _tile.clear();

            //GET NEW CLIP POS
            for (int i = 0; i < m_tilesUse.Count; i++) {
                CmpTileSet tile = (CmpTileSet)m_tilesUse[i];
                if (i == 0) {
                    _saveIdx = 0;
                    _saveZ = tile.transform.position.z + tile.length;
                } else {
                    if (tile.transform.position.z + tile.length < _saveZ) {
                        _saveZ = tile.transform.position.z + tile.length;
                        _saveIdx = i;
                    }
                }
            }

            //SET NEW CLIP-POSITION
            for (int i = 0; i < m_tilesUse.Count; i++) {
                CmpTileSet tile = (CmpTileSet)m_tilesUse[i];
                float _curZ = tile.transform.position.z + tile.length;
                if (i == 0) {
                    _saveIdx = 0;
                    _saveZ = _curZ;
                } else {
                    if (_curZ < _saveZ) {
                        _saveZ = _curZ;
                        _saveIdx = i;
                    }
                }
            }
            m_clipZReachB = _saveZ;
        }
    }

}
