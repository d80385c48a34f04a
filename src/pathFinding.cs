/*
 * Builds a square grid of nodes, each with a marker cube, and on request scores the neighbours of
 * a start node by their distance to the start and end points. Start fills the nodes dictionary,
 * keyed by world-offset coordinates. Update toggles the cubes and runs the scoring once each time
 * the run flag is set. Run resets every node and seeds the start and end, then UpdNode fills in
 * the four orthogonal neighbours of the given node and writes their values onto each cube's text
 * label.
 */
using System.Collections.Generic;
using UnityEngine;

public class pathFinding : MonoBehaviour
{
    /// <summary>
    /// Number of nodes along each side, so the grid holds mapSize squared nodes.
    /// </summary>
    public int mapSize;
    public float nodeSize;
    public bool showTestCubes;

    [System.Serializable]
    public class node
    {
        public nodeType tip;
        public double endDist;
        public double startDist;
        public ncoord prevNode;
        public GameObject show;
    }
    public enum nodeType
    {
        none,
        wall,
        start,
        end
    }
    
    [System.Serializable]
    public struct ncoord
    {
        public ncoord(double _x, double _y)
        {
            x = _x;
            y = _y;
        }
        public double x;
        public double y;
    }

    /// <summary>
    /// Keys are ncoord values equal to grid index times nodeSize, so lookups must build keys the
    /// same way.
    /// </summary>
    public Dictionary<ncoord, node> nodes = new Dictionary<ncoord, node>();
    public List<ncoord> nodeCoords = new List<ncoord>();

    public GameObject testCubePrefab;
    public Material MdefNode;
    public Material MWallNode;
    public Material MPathNode;

    public ncoord startNode;
    public ncoord endNode;

    public bool run;

    void Start()
    {
        // x grows with world right and y with world forward, offset from this object's position.
        // Example: nodeSize 2, X 3, Z 1 gives key (6, 2).
        for (int Z = 0; Z < mapSize; Z++)
        {
            for (int X = 0; X < mapSize; X++)
            {
                ncoord _n = new ncoord(X * nodeSize, Z * nodeSize);
                nodes.Add(_n, new node());
                nodes[_n].show = Instantiate(testCubePrefab, transform.position + (Vector3.right * (float)_n.x) + (Vector3.forward * (float)_n.y), Quaternion.identity, transform);
                nodeCoords.Add(_n);
            }
        }
        // Starting with the opposite value forces the first ShowTestUpd to apply showTestCubes to
        // every cube.
        lastShowTest = !showTestCubes;
        ShowTestUpd();
    }

    void Update()
    {
        ShowTestUpd();
        if (run)
        {
            // The flag is cleared before Run, so one set triggers exactly one run.
            run = false;
            Run();
        }
    }

    bool lastShowTest;
    public void ShowTestUpd()
    {
        if(lastShowTest != showTestCubes)
        {
            lastShowTest = showTestCubes;
            foreach(var node in nodes)
            {
                node.Value.show.SetActive(showTestCubes);
            }
        }
    }

    public void Run()
    {
        foreach (var node in nodes)
        {
            node.Value.tip = nodeType.none;
            node.Value.endDist = float.MaxValue;
            node.Value.startDist = float.MaxValue;
        }
        // startNode and endNode must be existing grid keys, or the dictionary indexer throws.
        nodes[startNode].tip = nodeType.start;
        nodes[startNode].endDist = float.MaxValue;
        nodes[startNode].startDist = 0;
        nodes[endNode].tip = nodeType.start;
        nodes[endNode].endDist = 0;
        nodes[endNode].startDist = float.MaxValue;
        UpdNode(startNode);
    }

    public void UpdNode(ncoord _c)
    {
        List<ncoord> nearby = new List<ncoord>();
        // Neighbours beyond the grid edge are absent from the dictionary and skipped, so corner
        // nodes get two and edge nodes three.
        ncoord _n = GridOffset(_c, -1, 0);
        if (nodes.ContainsKey(_n))
        {
            nearby.Add(_n);
        }
        _n = GridOffset(_c, 1, 0);
        if (nodes.ContainsKey(_n))
        {
            nearby.Add(_n);
        }
        _n = GridOffset(_c, 0, -1);
        if (nodes.ContainsKey(_n))
        {
            nearby.Add(_n);
        }
        _n = GridOffset(_c, 0, 1);
        if (nodes.ContainsKey(_n))
        {
            nearby.Add(_n);
        }
        foreach(var p in nearby)
        {
            var _D1 = nodes[_c].startDist + Dist(p, startNode);
            var _D2 = nodes[_c].startDist + Dist(p, endNode);
            if(_D2 < nodes[p].startDist)
            {
                nodes[p].startDist = _D1;
            }
            if (_D2 < nodes[p].endDist)
            {
                nodes[p].endDist = _D2;
            }
            nodes[p].show.GetComponentInChildren<UnityEngine.UI.Text>(true).text = "startDist: " + System.Math.Round(nodes[p].startDist).ToString() + "\nendDist: " + System.Math.Round(nodes[p].endDist).ToString();
            // Each neighbour records _c as its previous node.
            nodes[p].prevNode = _c;
        }
    }
    

    // Builds a key the same way Start does (grid index times nodeSize, in float).
    private ncoord GridOffset(ncoord _c, int dx, int dy)
    {
        // Converting back to an integer index and rebuilding the key avoids floating-point
        // mismatch. Example: nodeSize 0.5, _c (1.5, 1.0) and dx 1 give index (4, 2) and key (2.0,
        // 1.0).
        int X = Mathf.RoundToInt((float)(_c.x / nodeSize)) + dx;
        int Z = Mathf.RoundToInt((float)(_c.y / nodeSize)) + dy;
        return new ncoord(X * nodeSize, Z * nodeSize);
    }

    public double Dist(ncoord _n1, ncoord _n2)
    {
        // Straight-line distance; for example, (0, 0) to (3, 4) gives 5.
        return System.Math.Sqrt(System.Math.Pow(_n1.x - _n2.x, 2) + System.Math.Pow(_n1.y - _n2.y, 2));
    }
}
