/*
 * Pools the scene's pre-placed human characters and lends them to tile sets as civilians, cops or
 * soldiers. Awake sorts each CmpHuman under humanObjs into a free list by type and starts one
 * coroutine that ticks every in-use human. Registering a tile set starts repeating seeding
 * coroutines that take free humans and start them walking a path from the tile; fleeing groups are
 * spawned on request around a transform. Taking a human moves it to the in-use list and, for
 * civilians and cops, raises the tile's counter; releasing reverses this. All static methods go
 * through instance, so Awake must run first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/*MONO*/
public class HumanGenerator : MonoBehaviour {
    //GAMEOBJ
    public GameObject humanObjs;
    //HIDE IN INSPECTOR (because static)
    [HideInInspector]
    public static int num_civilians = 0;
    [HideInInspector]
    public static int num_cops = 0;
    [HideInInspector]
    public static int num_soldiers = 0;

    //ARRAYS
    ArrayList m_tiles = new ArrayList();
    /// <summary>
    /// Each type has an in-use list, which ieUpdate ticks, and a free list; every transfer below
    /// removes from one list before adding to the other.
    /// </summary>
    ArrayList m_civilUse = new ArrayList();
    ArrayList m_civilFree = new ArrayList();
    ArrayList m_copFree = new ArrayList();
    ArrayList m_copUse = new ArrayList();
    ArrayList m_soldierFree = new ArrayList();
    ArrayList m_soldierUse = new ArrayList();

    //SINGLETON
    public static HumanGenerator instance = null;

    /// <summary>
    /// Only children whose name contains "human" are pooled, each sorted by its CmpHuman type.
    /// </summary>
    void Awake() {
        instance = this;

        //RESET CIVILIANS
        for (int i=0; i<humanObjs.transform.childCount; i++) {
            if (humanObjs.transform.GetChild(i).name.IndexOf("human") != -1) {
                CmpHuman human = humanObjs.transform.GetChild(i).GetComponent<CmpHuman>();
                if (human.type == CmpHuman.e_type.civilian) {
                    m_civilFree.Add(human);
                }
                else if (human.type == CmpHuman.e_type.cop) {
                    m_copFree.Add(human);
                }
                else if (human.type == CmpHuman.e_type.soldier) {
                    m_soldierFree.Add(human);
                }
            }
        }
        //GET NUM OF CHARACTERS POSSIBLE
        num_civilians = m_civilFree.Count;
        num_cops = m_copFree.Count;
        num_soldiers = m_soldierFree.Count;

        //START UPDATE
        StartCoroutine(ieUpdate());
    }

    public static void EXIT() {
        instance.StopCoroutine("ieUpdate");
        instance.StopAllCoroutines();
    }

    /// <summary>
    /// Civilians, then cops, then soldiers are ticked, then it sleeps 0.03 s, so humans update at
    /// most about 33 times a second.
    /// </summary>
    IEnumerator ieUpdate() {
        while (true) {
            //CIVILIANS
            for (int i = 0; i < m_civilUse.Count; i++) {
                CmpHuman human = (CmpHuman) m_civilUse[i];
                human.update();
            }
            //COPS
            for (int i = 0; i < m_copUse.Count; i++) {
                CmpHuman human = (CmpHuman)m_copUse[i];
                human.update();
            }
            //SOLDIERS
            for (int i = 0; i < m_soldierUse.Count; i++) {
                CmpHuman human = (CmpHuman)m_soldierUse[i];
                human.update();
            }
            //WAIT
            yield return new WaitForSeconds(0.03f);
        }
    }

    public static void addTileSet(CmpTileSet tileSet) {
        // Number of parallel seeding chains: spawnFrequency 0.5 gives 3, 1.0 gives 6, and anything
        // below 1/6 gives none.
        int seedNum = (int) (0f + Mathf.Floor(tileSet.spawnFrequency * 6f));
        
        // Must come before the seeding below, since StartCoroutine runs each seeder's first step
        // at once and that step checks m_tiles.
        instance.m_tiles.Add(tileSet);

        //SEED NEW CHARACTERS
        if (tileSet.hasNodesHuman) {
            for (int i = 0; i < seedNum; i++) {
                instance.StartCoroutine(instance.ieSeedTileHumans(tileSet, true));
            }
        }
    }

    /// <summary>
    /// Unregistering ends each seeding chain at its next restart, when the new step fails the
    /// m_tiles check. Only the civilian in-use list is swept, so cops and soldiers from this tile
    /// stay in use until removeHuman is called for them.
    /// </summary>
    public static void removeTileSet(CmpTileSet tileSet) {
        if (instance.m_tiles.IndexOf(tileSet) != -1) {
            instance.m_tiles.RemoveAt(instance.m_tiles.IndexOf(tileSet));
            //REMOVE ACTIVE HUMANS
            removeHumansFromArrayByTileID(instance.m_civilUse, instance.m_civilFree, tileSet);
        }
    }

    public static void addFleeingHumans(CmpTileSet tileSet, Transform pos, CmpHuman.e_type type, int num, bool isBuilding, float spreadAngle) {
        instance.StartCoroutine(instance.ieFleeHumans(tileSet, pos, type, num, isBuilding, spreadAngle));
    }
    IEnumerator ieFleeHumans(CmpTileSet tileSet, Transform pos, CmpHuman.e_type type, int num, bool isBuilding, float spreadAngle) {
        yield return new WaitForSeconds(0.6f);
        //MAKE SURE FREE AN CHAR IS FREE
        fnFreeMoreCharacters(num);
        // When a pool has no free human, that iteration is skipped with no wait.
        for (int i = 0; i < num; i++) {
            CmpHuman human = getFreeHuman(type, tileSet);
            if (human != null) {
                //TYPE
                Vector2[] path;
                // Cops and soldiers get a two-point path on the spot and take cover instead of
                // running off.
                if (human.type == CmpHuman.e_type.cop || human.type == CmpHuman.e_type.soldier) {
                    path = new Vector2[2];
                    path[0] = new Vector2(pos.position.x, pos.position.z);
                    path[1] = new Vector2(pos.position.x, pos.position.z);
                    human.spawnNewLife();
                    human.initWalking(tileSet, path, false);
                    human.doTakeCover();
                } else {
                    // Civilians get a start near pos, an escape point _radius away and an exit at
                    // x = ±240 with z jittered by up to 20. Example: num 2, pos x 100 z 50, yaw 0,
                    // no spread: for i = 0 the heading flips to 180°, giving (95, 50), (60, 50),
                    // then x 240.
                    path = new Vector2[3];
                    path[0] = new Vector2(pos.position.x, pos.position.z);
                    float _a = pos.eulerAngles.y;
                    // The group spreads wider as it grows: num 2 gives 40, num 4 gives 50.
                    float _radius = 30f + num * 5f;
                    Vector2 _des;
                    if (!isBuilding) {
                        // This first _des only feeds the edge test below and uses the unflipped
                        // yaw; it is recomputed once the angle is final.
                        _des = new Vector2(path[0].x + _radius * Mathf.Cos(_a * Mathf.Deg2Rad), path[0].y + _radius * Mathf.Sin(_a * Mathf.Deg2Rad));
                        // In small groups every even i runs the opposite way, so civilians scatter
                        // in both directions.
                        if (num <= 4) {
                            if (i % 2 == 0) {
                                _a = _a + 180f;
                            }
                        }
                        // If heading straight on would end beyond x = ±140 the heading is
                        // reversed; together with the even-i flip the two reversals cancel.
                        if (Mathf.Abs(_des.x) > 140f) {
                            _a = _a + 180f;
                        }
                        _a = _a + UnityEngine.Random.Range(-spreadAngle/2f, spreadAngle/2f);
                        _des = new Vector2(path[0].x + _radius * Mathf.Cos(_a * Mathf.Deg2Rad), path[0].y + _radius * Mathf.Sin(_a * Mathf.Deg2Rad));
                    } else {
                        // From a building the heading points back across x = 0: 180° when pos is
                        // on the +x side, 0° otherwise.
                        if (pos.position.x > 0f) {
                            _a = 180f;
                        } else {
                            _a = 0f;
                        }
                        _a = _a + UnityEngine.Random.Range(-spreadAngle / 2f, spreadAngle / 2f);
                        _des = new Vector2(path[0].x + _radius * Mathf.Cos(_a * Mathf.Deg2Rad), path[0].y + _radius * Mathf.Sin(_a * Mathf.Deg2Rad));
                    }
                    //PATH 0 CORRECTION
                    if (!isBuilding) {
                        path[0] = new Vector2(path[0].x + 5f * Mathf.Cos(_a * Mathf.Deg2Rad), path[0].y + 5f * Mathf.Sin(_a * Mathf.Deg2Rad));
                    }
                    path[1] = _des;
                    if (!isBuilding) {
                        if (path[1].x > 0f) {
                            path[2] = new Vector2(240f, pos.position.z + UnityEngine.Random.Range(-20f, 20f));
                        } else {
                            path[2] = new Vector2(-240f, pos.position.z + UnityEngine.Random.Range(-20f, 20f));
                        }
                    } else {
                        // From a building the exit is on the side opposite pos, matching the
                        // heading.
                        if (pos.position.x < 0f) {
                            path[2] = new Vector2(240f, pos.position.z + UnityEngine.Random.Range(-20f, 20f));
                        } else {
                            path[2] = new Vector2(-240f, pos.position.z + UnityEngine.Random.Range(-20f, 20f));
                        }
                    }

                    human.spawnNewLife();
                    human.initWalking(tileSet, path, true);
                }
                //WAIT
                if (num <= 4 && !isBuilding) {
                    yield return new WaitForSeconds(0.05f);
                } else {
                    yield return new WaitForSeconds(0.3f);
                } 
            }
        }
    }

    /// <summary>
    /// Acts only when the civilian free pool is empty: it gathers in-use civilians whose z is past
    /// MasterControl's clipZPosA, up to amount of them, and releases each through removeHuman with
    /// its own tile. Gathering comes first because removeHuman shrinks m_civilUse. The limit is
    /// tested after an add, so an amount of 0 still reclaims one.
    /// </summary>
    static void fnFreeMoreCharacters(int amount) {
        if (instance.m_civilFree.Count == 0) {
            ArrayList _toBeRemoved = new ArrayList();
            for (int i = 0; i < instance.m_civilUse.Count; i++) {
                CmpHuman human = (CmpHuman)instance.m_civilUse[i];
                if (human != null && MasterControl.instance != null) {
                    if (human.transform.position.z > MasterControl.instance.clipZPosA) {
                        _toBeRemoved.Add(human);
                        if (_toBeRemoved.Count >= amount) {
                            break;
                        }
                    }
                } 
            }
            for (int i = 0; i < _toBeRemoved.Count; i++) {
                CmpHuman human = (CmpHuman)_toBeRemoved[i];
                removeHuman(human, human.tileId);
            }
        }
    }

    /// <summary>
    /// One seeding step: spawns at most one human while the tile's combined count is below its
    /// combined maximum, then, if continueSeeding, waits and starts a fresh step. The chain ends
    /// once the tile leaves m_tiles or has no human nodes.
    /// </summary>
    IEnumerator ieSeedTileHumans(CmpTileSet tileSet, bool continueSeeding) {
        if (m_tiles.IndexOf(tileSet) != -1 && tileSet.hasNodesHuman) {
            //HAS MISSING CHAR
            if ((tileSet.max_civilians + tileSet.max_cops + tileSet.max_soldiers) > (tileSet.num_civilians + tileSet.num_cops + tileSet.num_soldiers)) {
                //COP
                bool _useCop = false;
                // Integer Random.Range excludes the upper bound, so this is a 1 in 4 chance while
                // cops are below their maximum.
                if (tileSet.max_cops > tileSet.num_cops && UnityEngine.Random.Range(1, 5) == 1) {
                    _useCop = true;
                }
                //SOLDER
                bool _useSoldier = false;
                // Soldier chance is 1 in 4, or 1 in 9 when a cop was already picked; a soldier
                // overrides the cop.
                if (tileSet.max_soldiers > tileSet.num_soldiers) {
                    int _probDif = 5;
                    if (_useCop) _probDif = 10;
                    if (UnityEngine.Random.Range(1, _probDif) == 1) {
                        _useSoldier = true;
                    }
                }
                //GET RANDOM CHARACTER
                CmpHuman human;
                // Civilians are the fallback, limited only by the combined total above; an empty
                // pool means nothing spawns this step.
                if (_useSoldier) {
                    human = getFreeHuman(CmpHuman.e_type.soldier, tileSet);
                } else if (_useCop) {
                    human = getFreeHuman(CmpHuman.e_type.cop, tileSet);
                } else {
                    human = getFreeHuman(CmpHuman.e_type.civilian, tileSet);
                }
                //SET HUMAN
                if (human != null) {
                    //TYPE
                    Vector2[] path;
                    if (_useSoldier) {
                        path = tileSet.getSoldierPath();
                    } else {
                        path = tileSet.getHumanPath();
                    }
                    human.spawnNewLife();
                    human.initWalking(tileSet, path, false);
                    if (_useSoldier) {
                        human.playRun();
                    }
                }
            }
            //CONTINUE SEEDING (LOOP)
            if (continueSeeding) {
                // Wait range in whole seconds: spawnFrequency 0.5 gives _waitA 3 and _waitB 7, so
                // the wait is 3 to 6 s; 1.0 gives 2 or 3 s.
                int _waitA = (int)(2f + Mathf.Floor((1f-tileSet.spawnFrequency) * 2f));
                int _waitB = _waitA + (int)(2f + Mathf.Floor((1f - tileSet.spawnFrequency) * 4f));

                yield return new WaitForSeconds(UnityEngine.Random.Range(_waitA, _waitB));

                // A new coroutine rather than a loop, so the checks at the top are repeated before
                // every spawn.
                StartCoroutine(ieSeedTileHumans(tileSet, true));
            }
        }
    }

    public static CmpHuman getCivilian(CmpTileSet tileId) {
        return getFreeHuman(CmpHuman.e_type.civilian, tileId);
    }

    /// <summary>
    /// Takes a random free human of the type, moves it to the in-use list and raises the tile's
    /// counter for civilians and cops; soldiers are not counted on the tile. Returns null when
    /// tileId is null or that pool is empty.
    /// </summary>
    static CmpHuman getFreeHuman(CmpHuman.e_type type, CmpTileSet tileId) {
        if (tileId != null) {
            if (type == CmpHuman.e_type.civilian && instance.m_civilFree.Count > 0) {
                int _ranIdx = UnityEngine.Random.Range(0, instance.m_civilFree.Count);
                CmpHuman _civHuman = (CmpHuman)instance.m_civilFree[_ranIdx];
                instance.m_civilFree.RemoveAt(_ranIdx);
                instance.m_civilUse.Add(_civHuman);
                tileId.num_civilians++;
                return _civHuman;
            }
            else if (type == CmpHuman.e_type.cop && instance.m_copFree.Count > 0) {
                int _ranIdx = UnityEngine.Random.Range(0, instance.m_copFree.Count);
                CmpHuman _copHuman = (CmpHuman)instance.m_copFree[_ranIdx];
                instance.m_copFree.RemoveAt(_ranIdx);
                instance.m_copUse.Add(_copHuman);
                tileId.num_cops++;
                return _copHuman;
            } else if (type == CmpHuman.e_type.soldier && instance.m_soldierFree.Count > 0) {
                int _ranIdx = UnityEngine.Random.Range(0, instance.m_soldierFree.Count);
                CmpHuman _soldierHuman = (CmpHuman)instance.m_soldierFree[_ranIdx];
                instance.m_soldierFree.RemoveAt(_ranIdx);
                instance.m_soldierUse.Add(_soldierHuman);
                return _soldierHuman;
            }
        }

        return null;
    }
    /// <summary>
    /// Returns an in-use human to its free pool and lowers the tile counter, clamped at zero. A
    /// human not in its in-use list is ignored, so a second release does nothing.
    /// </summary>
    public static void removeHuman(CmpHuman human, CmpTileSet tileId) {
        if (human.type == CmpHuman.e_type.civilian) {
            int idx = instance.m_civilUse.IndexOf(human);
            if (idx != -1) {
                instance.m_civilUse.RemoveAt(idx);
                instance.m_civilFree.Add(human);
                tileId.num_civilians = Mathf.Max(0, tileId.num_civilians - 1);
            }
        }else if (human.type == CmpHuman.e_type.cop) {
            int idx = instance.m_copUse.IndexOf(human);
            if (idx != -1) {
                instance.m_copUse.RemoveAt(idx);
                instance.m_copFree.Add(human);
                tileId.num_cops = Mathf.Max(0, tileId.num_cops - 1);
            }
        }else if (human.type == CmpHuman.e_type.soldier) {
            int idx = instance.m_soldierUse.IndexOf(human);
            if (idx != -1) {
                instance.m_soldierUse.RemoveAt(idx);
                instance.m_soldierFree.Add(human);
            }
        }
    }

    /// <summary>
    /// Releases every in-use human belonging to tileId. Matches are collected first so removals do
    /// not shift the scan; each is then deactivated, its tile counter lowered without clamping, and
    /// moved to arrayFree.
    /// </summary>
    static void removeHumansFromArrayByTileID(ArrayList arrayUse, ArrayList arrayFree, CmpTileSet tileId) {
        ArrayList _toRemoveArray = new ArrayList();
        for (int i = 0; i < arrayUse.Count; i++) {
            CmpHuman human = (CmpHuman)arrayUse[i];
            if (human.tileId == tileId) {
                _toRemoveArray.Add(human);
            }
        }

        for (int i = 0; i < _toRemoveArray.Count; i++ ) {
            int idx = arrayUse.IndexOf(_toRemoveArray[i]);
            CmpHuman human = (CmpHuman) arrayUse[idx];
            human.setActive(false);
            if (human.type == CmpHuman.e_type.civilian) {
                human.tileId.num_civilians--;
            } else if (human.type == CmpHuman.e_type.cop) {
                human.tileId.num_cops--;
            }
            arrayUse.RemoveAt(idx);
            arrayFree.Add(human);
        }
    }

}
