/*
 * Prepares and runs one road tile of a level. initOnce scans the tile's children by name into
 * buildings, path nodes, crowds and stop objects, sizes a box collider from the road renderers,
 * and can merge decoration meshes under a MergeChildren2Mesh. Each time the tile is used, init
 * resets counters and children, recomputes spawn limits from building damage, tile length and
 * score, shows the tile, registers it with HumanGenerator and CarGenerator, and may place hidden
 * traps; clear reverses this. The path getters build waypoint arrays for humans, soldiers and cars
 * from the node lists, so initOnce must run before init and before any path request.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class CmpTileSet : MonoBehaviour
{
    /// <summary>
    /// Added in initOnce; its z size sets length.
    /// </summary>
    private BoxCollider m_boxCollider;
    private Rigidbody m_rigidBody;

    // Options for spawning
    public bool isStopTile = false;

    /// <summary>
    /// Tile depth along z, written once in initOnce and read by updateSpawningOptions and
    /// getCarPath.
    /// </summary>
    [HideInInspector]
    public float length;
    /// <summary>
    /// Most of these limits are clamped in initOnce, then reassigned by updateSpawningOptions on
    /// every init.
    /// </summary>
    [HideInInspector]
    public int max_soldiers;
    [HideInInspector]
    public int max_cops;
    [HideInInspector]
    public int max_trucks;
    [HideInInspector]
    public int max_carsMilitary;
    [HideInInspector]
    public int max_tanks;
    [HideInInspector]
    public int max_helicopters;
    /// <summary>
    /// T-section tiles get no off-tile escape or defend points in getCarPath.
    /// </summary>
    public bool isTSection;

    [HideInInspector]
    public int max_civilians = 16;
    [HideInInspector]
    public int max_cars = 5;
    [HideInInspector]
    public int max_carsCop = 1;
    /// <summary>
    /// Reassigned by updateSpawningOptions to a value between 0.5 and 1.05.
    /// </summary>
    public float spawnFrequency = 0.3f;

    // Used during play
    [HideInInspector]
    public int num_civilians = 0;
    [HideInInspector]
    public int num_soldiers = 0;
    [HideInInspector]
    public int num_cops = 0;
    [HideInInspector]
    public int num_cars = 0;
    [HideInInspector]
    public int num_trucks = 0;
    [HideInInspector]
    public int num_carsCop = 0;
    [HideInInspector]
    public int num_carsMilitary = 0;
    [HideInInspector]
    public int num_tanks = 0;

    /// <summary>
    /// Guards initOnce so the scan, sort, collider and mesh merge happen only once per tile;
    /// OnDrawGizmos also reads it.
    /// </summary>
    private bool isInitedOnce = false;
    /// <summary>
    /// CmpBuilding children found in initOnce; init resets them and updateSpawningOptions counts
    /// those with modelStateId 2.
    /// </summary>
    private ArrayList m_cmpBuildings = new ArrayList();

    private SortNodesZpos m_sortNodesZpos = new SortNodesZpos();

    private List<CmpCrowd> m_crowds = new List<CmpCrowd>();
    private List<CmpStopDestroy> m_stops = new List<CmpStopDestroy>();

    // Nodes
    private ArrayList m_nodesUnsorted = new ArrayList();

    /// <summary>
    /// Set by fnSortNodes when at least one human node exists; without it getHumanPath and
    /// getSoldierPath return an empty array.
    /// </summary>
    [HideInInspector]
    public bool hasNodesHuman = false;
    /// <summary>
    /// Human nodes split by world x: list 0 holds nodes with x &lt; 0 and list 1 those with x &gt;=
    /// 0, one list per side of the centre line.
    /// </summary>
    private ArrayList m_nodesHuman0 = new ArrayList();
    private ArrayList m_nodesHuman1 = new ArrayList();

    [HideInInspector]
    public bool hasNodesCars = false;
    /// <summary>
    /// Car nodes split the same way by x, then each list is sorted with m_sortNodesZpos.
    /// </summary>
    private ArrayList m_nodesCar0 = new ArrayList();
    private ArrayList m_nodesCar1 = new ArrayList();

    // Static nodes
    private ArrayList m_nodesStatic = new ArrayList();

    public void initOnce()
    {
        if (!isInitedOnce)
        {
            isInitedOnce = true;

            // Center
            float fixCenterX = 0;
            // Snaps x to zero before node positions are read, so the x < 0 split in fnSortNodes is
            // measured from the tile's centre line.
            transform.position = new Vector3(fixCenterX, transform.position.y, transform.position.z);

            // Set bounds
            Bounds b = new Bounds();

            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);

                // Names are matched as substrings in this order, so nodeStatic must be tested
                // before node, which would also match it; a child matching none of them is
                // ignored.
                if (child.name.IndexOf("building") != -1)
                {
                    CmpBuilding cmpBuilding = child.GetComponent<CmpBuilding>();
                    cmpBuilding.initOnce();
                    // Gives the building a back reference to its tile.
                    cmpBuilding.tileId = this;

                    m_cmpBuildings.Add(cmpBuilding);
                }
                else if (child.name.IndexOf("nodeStatic") != -1)
                {
                    m_nodesUnsorted.Add(child.GetComponent<CmpNodeStatic>());
                }
                else if (child.name.IndexOf("node") != -1)
                {
                    m_nodesUnsorted.Add(child.GetComponent<CmpNode>());
                }
                else if (child.name.IndexOf("crowd") != -1)
                {
                    m_crowds.Add(child.GetComponent<CmpCrowd>());
                }
                else if (child.name.IndexOf("stopDestroy") != -1)
                {
                    m_stops.Add(child.GetComponent<CmpStopDestroy>());
                }
                else if (child.name == "roads")
                {
                }
            }

            // Any stopDestroy child makes this a stop tile, whatever the inspector value was.
            if (m_stops.Count > 0)
            {
                isStopTile = true;
            }

            // Cleared here so fnSortNodes alone decides them from the nodes it finds.
            hasNodesHuman = false;
            hasNodesCars = false;

            // Call sort
            fnSortNodes();

            // Set max civilians, soldiers, cops
            max_cops = Mathf.Min(HumanGenerator.num_cops, max_cops);
            // Each limit becomes the smaller of the tile value and the generator-wide value; init
            // later overwrites these through updateSpawningOptions.
            max_soldiers = Mathf.Min(HumanGenerator.num_soldiers, max_soldiers);
            max_civilians = Mathf.Min(HumanGenerator.num_civilians, max_civilians);

            max_cars = Mathf.Min(CarGenerator.max_cars, max_cars);
            max_trucks = Mathf.Min(CarGenerator.max_trucks, max_trucks);
            max_tanks = Mathf.Min(CarGenerator.max_tanks, max_tanks);
            max_carsCop = Mathf.Min(CarGenerator.max_carsCop, max_carsCop);
            max_carsMilitary = Mathf.Min(CarGenerator.max_carsMilitary, max_carsMilitary);

            // Cache istatic nodes
            for (int i = 0; i < m_nodesStatic.Count; i++)
            {
                // m_nodesStatic is filled only by fnSortNodes, so this loop must follow the sort.
                CmpNodeStatic node = (CmpNodeStatic)m_nodesStatic[i];
                node.initOnce();
            }
            
            // Find the roads mesh in the child and set hte bounds to box collider
            b = new Bounds(transform.position, Vector3.zero);
            
            // The bounds start as a zero-size box at the tile origin, so the result always
            // includes the origin; only the first child with roads in its name is measured.
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);    

                if (child.name.IndexOf("roads") != -1)
                {
                    Renderer[] rs = child.gameObject.GetComponentsInChildren<Renderer>();
                    foreach (Renderer r in rs)
                    {
                        b.Encapsulate(r.bounds);
                    }

                    break;
                }
            }

            // Set boxcollider
            m_boxCollider = gameObject.AddComponent<BoxCollider>();
            // The collider spans local z from 0 to b.size.z, is 470 wide and reaches 64 below the
            // origin; a road 240 deep gives centre z 120 and size z 240.
            m_boxCollider.center = new Vector3(0, -32.0f, (b.size.z / 2));
            m_boxCollider.size = new Vector3(470f, 64f, b.size.z);

            // Rounds the collider depth down to a multiple of 8, e.g. 123.4 gives floor(15.425) *
            // 8 = 120.
            length = Mathf.Floor(m_boxCollider.size.z / 8) * 8;

            // Mesh merging happens only when some child carries MergeChildren2Mesh.
            MergeChildren2Mesh mergeChildren2Mesh = GetComponentInChildren<MergeChildren2Mesh>();

            if (mergeChildren2Mesh != null)
            {
                Transform meshFilterParent = mergeChildren2Mesh.transform;

                // Only direct children of each building are checked for destroyed models.
                foreach (CmpBuilding tmp in m_cmpBuildings)
                {
                    for (int i = 0; i < tmp.transform.childCount; i++)
                    {
                        Transform child = tmp.transform.GetChild(i);
                        // Destroyed-state models are switched on and moved under the merge root so
                        // that Combine bakes them in; a moved child leaves its index to the next.
                        if (child.name.IndexOf("destroyed") != -1)
                        {
                            child.renderer.enabled = true;
                            child.parent = meshFilterParent;
                            i--;
                        }
                    }
                }

                CmpDecoCollide[] decoCollides = transform.GetComponentsInChildren<CmpDecoCollide>();

                // Each CmpDecoCollide component is removed together with its holder object; only
                // its children named with _0 are kept.
                foreach (CmpDecoCollide cmpDecoCollide in decoCollides)
                {
                    Transform t = cmpDecoCollide.transform;
                    Destroy(cmpDecoCollide);

                    for (int i = 0; i < t.childCount; i++)
                    {
                        Transform child = t.GetChild(i);

                        // Only children named with _0 survive into the merged mesh. The rest are
                        // destroyed along with their holder. A moved child leaves its index to the
                        // next one.
                        if (child.name.IndexOf("_0") != -1)
                        {
                            child.parent = meshFilterParent;
                            i--;
                        }
                        else
                        {
                            // Destroy takes effect at the end of the frame, so this child keeps
                            // its index and the loop steps past it without i--.
                            Destroy(child.gameObject);
                        }
                    }
                    
                    // Runs after the child loop, so the kept children are already under the merge
                    // root when the holder goes.
                    Destroy(t.gameObject);
                }

                // Called after all reparenting, so the moved models are under the merge root when
                // Combine runs.
                mergeChildren2Mesh.Combine();
            }
        }
    }

    /// <summary>
    /// Recomputes spawnFrequency and every max_ limit from the share of consumed buildings, the
    /// tile length and the current score.
    /// </summary>
    public void updateSpawningOptions()
    {
        // Check num consumed buildings
        int numConsumed = 0;
        foreach (CmpBuilding tmp in m_cmpBuildings)
        {
            if(tmp.modelStateId == 2)
            {
                numConsumed++;
            }
        }

        // Share of buildings with modelStateId 2, e.g. 3 of 4 gives 0.75.
        float percentConsumed = ((float)numConsumed) / ((float)m_cmpBuildings.Count);

        // t ramps with length from 0 at 300 or less to 1 at 1000 or more, e.g. length 650 gives
        // (650 - 300) / 700 = 0.5.
        float t = Mathf.Min(1, Mathf.Max(0, (length - 300) / 700));

        // With t = 0.5 this is 0.625 plus a random 0 to 0.3.
        spawnFrequency = 0.5f + t * 0.25f + UnityEngine.Random.Range(0f, 0.3f);

        // A fully consumed tile drops the ordinary limits to zero, though the score bands below
        // can raise some of them again.
        if (percentConsumed >= 1)
        {
            max_cars = 0;
            max_trucks = 0;
            max_civilians = 0;
            max_soldiers = 0;
            max_cops = 0;
            max_carsCop = 0;
        }
        else
        {
            // Each limit is a base plus a share scaled by intact buildings and t, then floored,
            // e.g. percentConsumed 0.5 and t 0.5 give 2 + 0.5 * 10 * 0.5 = 4.5, so 4 cars.
            max_cars = (int)Mathf.Floor(2 + (1f - percentConsumed) * 10f * t);
            max_trucks = (int)Mathf.Floor(0 + (1f - percentConsumed) * 4f * t);

            max_civilians = (int)Mathf.Floor(4 + (1f - percentConsumed) * 12f * t);
            max_cops = (int)Mathf.Floor(4 + (1f - percentConsumed) * 10f * t);
            max_soldiers = (int)Mathf.Floor(1 + (1f - percentConsumed) * 16f * t);
            max_carsCop = (int)Mathf.Floor(2 + (1f - percentConsumed) * 10f * t);
        }

        int scoreCount = ScoringControl.instance.scoreCount;
        int threshold = 100000;
        int threshold2 = 250000;
        int threshold3 = 500000;
        int threshold4 = 750000;

        // Score bands: up to 100000 no military; up to 250000 military cars and tanks, doubled cop
        // cars and no soldiers; up to 500000 and up to 750000 larger limits with 1 and 2
        // helicopters; above that the invasion band.
        if (scoreCount > threshold)
        {
            // Military units on
            // squads 1
            if (scoreCount <= threshold2)
            {
                max_carsMilitary = (int)Mathf.Floor(2 + 4 * t);
                max_tanks = (int)Mathf.Floor(1 + 2 * t);
                max_helicopters = 0;

                max_carsCop *= 2;
                max_soldiers = 0;
            }
            // squads 2
            else if (scoreCount <= threshold3)
            {
                max_carsMilitary = (int)Mathf.Floor(3 + 5 * t);
                max_tanks = (int)Mathf.Floor(2 + 3 * t);
                max_helicopters = 1;
            }
            else if (scoreCount <= threshold4)
            {
                max_carsMilitary = (int)Mathf.Floor(4 + 6 * t);
                max_tanks = (int)Mathf.Floor(3 + 3 * t);
                max_helicopters = 2;
            }
            else // Invasion time
            {
                // t2 grows with score past 750000 with no upper clamp, e.g. 1000000 gives 0.5, so
                // with t = 1 max_tanks is 4 + 10 * 0.5 = 9.
                float t2 = (scoreCount - threshold4) / 500000f;

                max_carsMilitary = (int)Mathf.Floor(5 + 12f * t * t2);
                max_tanks = (int)Mathf.Floor(4 + 10f * t * t2);
                max_helicopters = 4;
                max_cops = (int)Mathf.Floor(6 + 12f * t * t2);
                max_carsCop = (int)Mathf.Floor(4 + 16f * t * t2);

                // In the invasion band, ordinary traffic and civilians shrink while cops and
                // military grow.
                max_cars = (int)Mathf.Floor(1 + (1f - percentConsumed) * 4f * t);
                max_civilians = (int)Mathf.Floor(1 + (1f - percentConsumed) * 5f * t);
            }
        }
        else
        {
            max_carsMilitary = 0;
            max_tanks = 0;
            max_helicopters = 0;
            max_soldiers = 0;
        }
    }
    
    /// <summary>
    /// Makes the tile ready for play each time it is used; it expects initOnce to have run so the
    /// buildings, nodes, crowds and stops are filled.
    /// </summary>
    public void init()
    {
        // Init
        num_civilians = 0;
        num_cops = 0;
        num_soldiers = 0;
        num_cars = 0;
        num_carsCop = 0;
        num_carsMilitary = 0;
        num_tanks = 0;
        
        // Runs after the counters are zeroed and before the tile is registered, so the generators
        // see fresh limits.
        updateSpawningOptions();

        // Reset the buildings
        for (int i = 0; i < m_cmpBuildings.Count; i++)
        {
            CmpBuilding cmpBuilding = (CmpBuilding)m_cmpBuildings[i];
            cmpBuilding.reset();
        }

        foreach (CmpNodeStatic nodeStatic in m_nodesStatic)
        {
            // 1.0f * 1.0f passes 1.
            nodeStatic.init(1.0f * 1.0f, this);
        }

        foreach (CmpCrowd c in m_crowds)
        {
            c.init(this);
        }

        foreach (CmpStopDestroy s in m_stops)
        {
            s.init();
        }

        // Shows the tile and moves it back to x = 0 before the generators are told about it.
        fnSetActive(true);

        HumanGenerator.addTileSet(this);
        CarGenerator.addTileSet(this);

        // Find some traps to activate as score increases
        // increase (mines) on high scores
        int scoreCount = ScoringControl.instance.scoreCount;
        // Above 500000 points up to one hidden trap is placed, up to two from 900000, taken in
        // list order from LevelGenerator's traps.
        if (scoreCount > 500000)
        {
            int cap = (scoreCount >= 900000) ? 2 : 1;
            int count = 0;

            // Six lane slots; each chosen slot is removed, so two traps placed in one call never
            // share a lane.
            ArrayList lanes = new ArrayList();
            for (int i = 0; i < 6; i++)
            {
                lanes.Add((float)i);
            }

            foreach (CmpTrap t in LevelGenerator.instance.traps)
            {
                if (t.isHidden && count < cap)
                {
                    int randIndex = Random.Range(0, lanes.Count);
                    // Maps lane 0..5 to x from -120 to 120 in steps of 48, e.g. lane 2 gives 2 / 5
                    // * 240 - 120 = -24.
                    float p = ((float)lanes[randIndex] / 5f) * (240f) - 120;
                    lanes.RemoveAt(randIndex);

                    // Placed at the tile's start z with a random y shift of up to 24 either way.
                    t.init(new Vector3(p, transform.position.y + Random.Range(-24f, 24f), transform.position.z));
                    count++;
                }
            }
        }
    }

    /// <summary>
    /// Reverses init: stops and static nodes are cleared, the tile is hidden and moved to x = -800,
    /// and it is removed from both generators.
    /// </summary>
    public void clear()
    {
        foreach (CmpStopDestroy s in m_stops)
        {
            s.clear();
        }

        foreach (CmpNodeStatic nodeStatic in m_nodesStatic)
        {
            nodeStatic.clear();
        }

        fnSetActive(false);

        HumanGenerator.removeTileSet(this);
        CarGenerator.removeTileSet(this);
    }

    // Soldier path
    // pt 0 -> the human node
    // pt 1 -> car on road node
    public Vector2[] getSoldierPath()
    {
        // Can be no nodes when tile set is Triple Art fork
        if (!hasNodesCars || !hasNodesHuman)
        {
            return new Vector2[0];
        }

        Vector2[] pts = new Vector2[2];

        // Candidate car nodes are those whose z, stored in y, lies beyond the player's z.
        List<Vector2> carNodes = new List<Vector2>();
        for (int i = 0; i < m_nodesCar0.Count; i++)
        {
			Vector2 p = ((CmpNode)m_nodesCar0[i]).getPos();
            if (p.y > MasterControl.playerPos.z)
            {
                carNodes.Add(((CmpNode)m_nodesCar0[i]).getPos());
            }
        }
        for (int i = 0; i < m_nodesCar1.Count; i++)
        {
			Vector2 p = ((CmpNode)m_nodesCar1[i]).getPos();
            if (p.y > MasterControl.playerPos.z)
            {
                carNodes.Add(((CmpNode)m_nodesCar1[i]).getPos());
            }

        }

        if (carNodes.Count > 0)
        {
            // One random candidate car node is picked; the human node nearest to it, from either
            // side of the road, becomes the soldier's start.
            Vector2 cn = carNodes[Random.Range(0, carNodes.Count)];

            Vector2 hn = Vector2.zero; // human nodes
            // Human nodes 10000 or more away are ignored; hn left at zero means none was found, or
            // the nearest sits at the origin, and the method returns empty.
            float hn_dist = 10000.0f;

            foreach (CmpNode n in m_nodesHuman0)
            {
                Vector2 d = cn - n.getPos();
                float dist = d.magnitude;

                if (dist < hn_dist)
                {
                    hn_dist = dist;
                    hn = n.getPos();
                }
            }

            foreach (CmpNode n in m_nodesHuman1)
            {
                Vector2 d = cn - n.getPos();
                float dist = d.magnitude;

                if (dist < hn_dist)
                {
                    hn_dist = dist;
                    hn = n.getPos();
                }
            }

            if (hn != Vector2.zero)
            {
                float sep = 160f;
                pts[0] = hn;
                // The second point keeps the human node's z and takes a random x within 80 of the
                // centre line.
                pts[1] = new Vector2(Random.Range((-sep / 2f), (sep / 2f)), hn.y);
                return pts;
            }
        }

        return new Vector2[0];
    }

    /// <summary>
    /// Builds an 8-point walk between human nodes, either across the road from one side list to the
    /// other, or as a zigzag that starts and ends on the same side.
    /// </summary>
    public Vector2[] getHumanPath()
    {
        if (!hasNodesHuman)
        {
            return new Vector2[0];
        }

        Vector2[] pts = new Vector2[4];

        // Integer Random.Range excludes its upper bound, so values are 0..9 and only 9 passes: a 1
        // in 10 chance of a zigzag.
        bool isZigZagPath = Random.Range(0, 10) > 8;

        ArrayList a;
        ArrayList b;

        if (!isZigZagPath)
        {
            // Integer Random.Range gives 0 or 1, so each side is equally likely to be the start.
            if (Random.Range(0, 2) == 1)
            {
                a = m_nodesHuman0;
                b = m_nodesHuman1;
            }
            else
            {
                a = m_nodesHuman1;
                b = m_nodesHuman0;
            }
        }
        else
        {
            if (Random.Range(0, 2) == 1)
            {
                a = m_nodesHuman0;
                b = m_nodesHuman0;
            }
            else
            {
                a = m_nodesHuman1;
                b = m_nodesHuman1;
            }
        }

        // A side with no nodes gives an empty path even though hasNodesHuman is set.
        if (a.Count == 0 || b.Count == 0)
        {
            return new Vector2[0];
        }

        if (!isZigZagPath)
        {
            int ai = Random.Range(0, a.Count);
            int bi = Random.Range(0, b.Count);
            pts[0] = ((CmpNode)a[ai]).getPos();
            pts[3] = ((CmpNode)b[bi]).getPos();
        }
        else
        {
            pts[0] = ((CmpNode)a[Random.Range(0, a.Count)]).getPos();
            pts[3] = ((CmpNode)b[Random.Range(0, b.Count)]).getPos();
        }

        // Integer Random.Range gives -10..9, so sep is 52 to 71.
        float sep = 62 + Random.Range(-10, 10);
        // x / |x| is the sign of the start node's x, so both middle points sit at distance sep on
        // the start node's side, at the start z and at the end z.
        pts[1] = new Vector2(sep * (pts[0].x / Mathf.Abs(pts[0].x)), pts[0].y);
        pts[2] = new Vector2(sep * (pts[0].x / Mathf.Abs(pts[0].x)), pts[3].y);

        float crossJourney = 20;

        // The walk turns at pts[1] and pts[2]; fnGetDistancePoint adds a point crossJourney before
        // and after each corner, giving start, approach, corner, leave, approach, corner, leave,
        // end.
        Vector2[] res = new Vector2[8];
        res[0] = pts[0];
        res[1] = fnGetDistancePoint(pts[1], pts[0], crossJourney);
        res[2] = pts[1];
        res[3] = fnGetDistancePoint(pts[1], pts[2], crossJourney);
        res[4] = fnGetDistancePoint(pts[2], pts[1], crossJourney);
        res[5] = pts[2];
        res[6] = fnGetDistancePoint(pts[2], pts[3], crossJourney);
        res[7] = pts[3];
        
        return res;
    }

    /// <summary>
    /// True when no vehicle in CarGenerator's m_carsUse is within 90 of pos on the x-z plane; pos.y
    /// is compared with the vehicle's z.
    /// </summary>
    private bool getCarPathPosSafe(Vector2 pos)
    {
        float dist = 90f;
        ArrayList l = CarGenerator.instance.m_carsUse;
        int i;
        bool isOccupied = false;

        for (i = 0; i < l.Count; i++)
        {
            CmpVehicle v = (CmpVehicle)l[i];
            float xdist = v.transform.position.x - pos.x;
            float ydist = v.transform.position.z - pos.y;

            if (Mathf.Sqrt((xdist * xdist) + (ydist * ydist)) < dist)
            {
                isOccupied = true;
                break;
            }
        }

        return !isOccupied;
    }

    /// <summary>
    /// Chooses an unoccupied start and end among car nodes and off-tile points, then builds an
    /// 8-point path along a lane next to the centre line, or returns an empty array. Both car lists
    /// must be non-empty, since their first nodes are read before any check.
    /// </summary>
    public Vector2[] getCarPath()
    {

        // pts[0] is spawn and pts[3] is destination exit
        Vector2[] pts = new Vector2[4];

        // Set pts
        Vector2 start = ((CmpNode)m_nodesCar0[0]).getPos();
        Vector2 end = ((CmpNode)m_nodesCar1[0]).getPos();

        // Middle of the tile along z, at x = 0.
        Vector2 center = new Vector2(0, transform.position.z + length / 2f);

        int i;
        List<Vector2> nodes = new List<Vector2>();

        for (i = 0; i < m_nodesCar0.Count; i++)
        {
            Vector2 v = ((CmpNode)m_nodesCar0[i]).getPos();
            nodes.Add(v);
        }

        for (i = 0; i < m_nodesCar1.Count; i++)
        {
            Vector2 v = ((CmpNode)m_nodesCar1[i]).getPos();
            nodes.Add(v);
        }

        if (nodes.Count >= 2)
        {
             List<Vector2> options = new List<Vector2>();

            // Sort in q
            for (i = 0; i < nodes.Count; i++)
            {
                Vector2 v = nodes[i];

                // Start candidates are far-half nodes with x < 0 and near-half nodes with x > 0.
                if (v.y > center.y)
                {
                    if (v.x < 0)
                    {
                        options.Add(v);
                    }
                }
                else
                {
                    if (v.x > 0)
                    {
                        options.Add(v);
                    }
                }
            }

            if (!isTSection)
            {
                // This is for making cars escape the level 
                if (transform.position.z + length < MasterControl.instance.clipZPosA)
                {
                    // Each off-tile point is added twice, doubling its chance of being drawn
                    // first; a tile ending before clipZPosA offers a start 42 past that plane at x
                    // = -26.
                    options.Add(new Vector2(-26, MasterControl.instance.clipZPosA + 32 + 10));
                    options.Add(new Vector2(-26, MasterControl.instance.clipZPosA + 32 + 10));
                }
                if (transform.position.z < MasterControl.instance.clipZPosC)
                {
                    // Likewise, a tile starting before clipZPosC offers a start 42 before that
                    // plane at x = 26.
                    options.Add(new Vector2(26, MasterControl.instance.clipZPosC - 32 - 10));
                    options.Add(new Vector2(26, MasterControl.instance.clipZPosC - 32 - 10));
                }
            }

            // Get free ones
            List<Vector2> freeStarts = new List<Vector2>();

            // Draws without replacement, so freeStarts ends up as a random ordering of the unoccupied
            // options and its first entry is a random free one.
            int maxloop = options.Count;
            // maxloop is fixed first because options shrinks each pass; Remove drops the first
            // equal value, so a doubled point can be drawn and checked twice.
            for (i = 0; i < maxloop; i++)
            {
                Vector2 temp = options[Random.Range(0, options.Count)];
                options.Remove(temp);

                if (getCarPathPosSafe(temp))
                {
                    freeStarts.Add(temp);
                }
            }

            // Get the start and defend direction
            if (freeStarts.Count > 0)
            {
                start = freeStarts[0];
                // Removes the chosen node so it cannot also be the end; an off-tile start is not
                // in nodes, so nothing is removed.
                nodes.Remove(start);

                options = new List<Vector2>();

                if (!isTSection && transform.position.z < MasterControl.instance.clipZPosB + MasterControl.instance.bufferZ)
                {
                    // Off-tile end 42 before clipZPosB, doubled like the starts, for tiles
                    // starting before clipZPosB plus bufferZ.
                    options.Add(new Vector2(-26, MasterControl.instance.clipZPosB - 32 - 10));
                    options.Add(new Vector2(-26, MasterControl.instance.clipZPosB - 32 - 10));
                }
    
                // Review the quad allowances
                for (i = 0; i < nodes.Count; i++)
                {
                    Vector2 v = nodes[i];

                    // Nodes within 64 of the centre line qualify as ends only before clipZPosB.
                    if (Mathf.Abs(v.x) < 64)
                    {
                        if (v.y < MasterControl.instance.clipZPosB)
                        {
                            options.Add(v);
                        }
                    }
                    else
                    {
                        // Start on the right so the end on the left
                        if (start.x < 0)
                        {
                            // A start at x < 0 rules out near-half nodes with x > 0, and any other
                            // start rules out far-half nodes with x < 0; each case excludes one
                            // start quadrant.
                            if (!(v.x > 0 && v.y < center.y))
                            {
                                options.Add(v);
                            }
                        }
                        else
                        {
                            if (!(v.x < 0 && v.y > center.y))
                            {
                                options.Add(v);
                            }
                        }
                    }
                }

                // Get free ones
                List<Vector2> freeEnds = new List<Vector2>();

                maxloop = options.Count;
                for (i = 0; i < maxloop; i++)
                {
                    Vector2 temp = options[Random.Range(0, options.Count)];
                    options.Remove(temp);

                    if (getCarPathPosSafe(temp))
                    {
                        freeEnds.Add(temp);
                    }
                }

                if (freeEnds.Count > 0)
                {
                    // Defend node
                    end = freeEnds[0];

                    // The path runs from start along the lane to the end's z, then out to end.
                    pts[0] = start;
                    pts[3] = end;

                    float off;

                    // Off set the cars a little
                    if (start.x > 0)
                    {
                        // Lane offset of 24 to 29 on the start's side of the centre; a start with
                        // x exactly 0 takes the negative side.
                        off = 26f + Random.Range(-2f, 3f);
                    }
                    else
                    {
                        off = (26f + Random.Range(-2f, 3f)) * -1f;
                    }

                    pts[1] = new Vector2(off, pts[0].y);
                    pts[2] = new Vector2(off, pts[3].y);

                    // Corners are rounded wider than for humans: 80 from each corner, or the
                    // segment midpoint when a segment is shorter than 160.
                    float crossJourney = 80;
					float adjCloserStr = 0.75f;

                    Vector2[] res = new Vector2[8];
                    res[0] = pts[0];
                    res[1] = fnGetDistancePoint(pts[1], pts[0], crossJourney);
                    res[2] = pts[1];
                    res[3] = fnGetDistancePoint(pts[1], pts[2], crossJourney);
                    res[4] = fnGetDistancePoint(pts[2], pts[1], crossJourney);
                    res[5] = pts[2];
                    res[6] = fnGetDistancePoint(pts[2], pts[3], crossJourney);
                    res[7] = pts[3];

					// Each corner is pulled 75 percent of the way toward the midpoint of its two
					// neighbouring points, cutting the turn.
					res[2] = fnGetCloserPoint(res[2], res[1], res[3], adjCloserStr);
					res[5] = fnGetCloserPoint(res[5], res[4], res[6], adjCloserStr);

                    return res;
                }
            }
        }

		return new Vector2[0];
    }

	/// <summary>
	/// Moves pt toward the midpoint of toA and toB by the fraction strength, e.g. pt (10,0), toA
	/// (0,0), toB (0,20) and 0.75 give midpoint (0,10) and result (2.5,7.5).
	/// </summary>
	private Vector2 fnGetCloserPoint(Vector2 pt, Vector2 toA, Vector2 toB, float strength)
	{
		Vector2 mp = new Vector2(toA.x + (toB.x - toA.x) / 2, toA.y + (toB.y - toA.y) / 2);
		Vector2 dir = (mp - pt) * strength;
		dir = pt + dir;
		return dir;
	}

    /// <summary>
    /// Returns the point dist from A toward B, capped at the midpoint of AB, e.g. with A (0,0) and
    /// B (0,100), dist 20 gives (0,20) and dist 80 gives (0,50).
    /// </summary>
    private Vector2 fnGetDistancePoint(Vector2 A, Vector2 B, float dist)
    {
        float min = (B - A).magnitude / 2f;

        if (dist <= min)
        {
            float dx = B.x - A.x;
            float dy = B.y - A.y;
            float theta = Mathf.Atan2(dy, dx);

            return new Vector2(A.x + dist * Mathf.Cos(theta), A.y + dist * Mathf.Sin(theta));
        }
        else
        {
            return new Vector2(A.x + (B.x - A.x) / 2, A.y + (B.y - A.y) / 2);
        }
    }

    /// <summary>
    /// Splits m_nodesUnsorted into human, car and static lists and sets the hasNodes flags when a
    /// node of each kind is found.
    /// </summary>
    private void fnSortNodes()
    {
        for (int i = 0; i < m_nodesUnsorted.Count; i++)
        {
            // Matches the runtime type name exactly, so only objects of exactly CmpNode or
            // CmpNodeStatic are sorted and anything else is dropped.
            string objType = m_nodesUnsorted[i].GetType().ToString();

            if (objType == "CmpNode")
            {
                CmpNode node = (CmpNode)m_nodesUnsorted[i];

                if (node.type == CmpNode.e_type.human)
                {
                    hasNodesHuman = true;

                    if (node.transform.position.x < 0)
                    {
                        m_nodesHuman0.Add(node);
                    }
                    else
                    {
                        m_nodesHuman1.Add(node);
                    }
                }
                else if (node.type == CmpNode.e_type.car)
                {
                    hasNodesCars = true;

                    if (node.transform.position.x < 0)
                    {
                        m_nodesCar0.Add(node);
                    }
                    else
                    {
                        m_nodesCar1.Add(node);
                    }
                }
            }
            else if (objType == "CmpNodeStatic")
            {
                CmpNodeStatic node = (CmpNodeStatic)m_nodesUnsorted[i];
                m_nodesStatic.Add(node);
            }
        }

		// Sort zpos
        m_nodesCar0.Sort(m_sortNodesZpos);
        m_nodesCar1.Sort(m_sortNodesZpos);
    }

    /// <summary>
    /// Shows or hides the whole tile: every child renderer and the object itself are toggled, and
    /// the tile is parked at x = -800 when off.
    /// </summary>
    private void fnSetActive(bool state)
    {
        // Unity's bool conversion on this is false once the component is destroyed, so a destroyed
        // tile is skipped.
        if (this)
        {
            Renderer[] r = gameObject.GetComponentsInChildren<Renderer>();
            foreach (Renderer rr in r)
            {
                rr.enabled = state;
            }

            gameObject.active = state;

            // Set the position x value to zero for drawing in scene
            Vector3 tmpVec = transform.position;

            if (state)
            {
                tmpVec.x = 0;
            }
            else
            {
                tmpVec.x = -800;
            }

            transform.position = tmpVec;
        }
    }

    /// <summary>
    /// Editor-only markers, drawn outside play mode.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (!Application.isPlaying && Application.isEditor)
        {
            // Name
            string s = string.Empty;
            s += transform.name;

            // Label shows the tile name and its length.
            s += "\nLE:" + length;
            
            TextGizmo.Draw(transform.position, s, 3000);

            // Width
            float width = 32 * 2;

            // Red for tiles whose name contains tile and that have children, magenta otherwise;
            // before initOnce, names starting with tile_ turn black.
            if (transform.name.IndexOf("tile") != -1 && transform.childCount > 0)
            {
                Gizmos.color = Color.red;
            }
            else
            {
                Gizmos.color = Color.magenta;
            }

            if (!isInitedOnce)
            {
                // Colourise starters and enders
                if (transform.name.IndexOf("tile_") == 0)
                {
                    Gizmos.color = Color.black;
                }

                // A 256 by 64 footprint at the tile origin, drawn only for tiles that have not run
                // initOnce.
                Gizmos.DrawCube(transform.position, new Vector3(width * 4, 0.05f, width));
            }

            // Width
            Gizmos.DrawLine(
                new Vector3(transform.position.x - 150f, 0, transform.position.z), 
                new Vector3(transform.position.x + 150f, 0, transform.position.z));
        }
    }

    /// <summary>
    /// For the selected tile outside play mode, boxes all child renderers and draws a diagonal
    /// across that box at y = 0.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        if (!Application.isPlaying && Application.isEditor)
        {
            // Draw bound around all parts
            Bounds b = new Bounds(transform.position, Vector3.zero);
        
            Renderer[] rs = GetComponentsInChildren<Renderer>();
            
            foreach (Renderer r in rs)
            {
                b.Encapsulate(r.bounds);
            }
            
            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(b.center, b.size);

            // Labels
            Vector3 tl = new Vector3((b.center.x - b.size.x / 2f), 0, (b.center.z - b.size.z / 2f));
            Vector3 br = new Vector3((b.center.x + b.size.x / 2f), 0, (b.center.z + b.size.z / 2f));
            Gizmos.DrawLine(tl, br);
        }
    }
}
