/*
 * A grid path search (A*) for enemies or other movers. generateArray must run first: it builds one
 * Node per cell of the given Tilemap and marks cells holding the minimap tile as blocked. findPath
 * converts world points to cells, resets every node's costs, and expands the open list until it
 * reaches the end cell or runs out of nodes. findVectorPath turns the resulting chain back into
 * world points. The Node grid, the open and closed lists and diagAllowed are shared fields, so one
 * search overwrites another's state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class Pathfinding : MonoBehaviour
{
    /// <summary>
    /// Indexed [x, y] from 0. Adding xAdj and yAdj to an index gives the tilemap cell.
    /// </summary>
    private Node[,] array;
    private Tilemap tiles;
    public static Pathfinding Instance;

    /// <summary>
    /// Rebuilt at the start of every findPath call.
    /// </summary>
    private List<Node> open;
    private List<Node> closed;

    /// <summary>
    /// Move costs scaled by 10 so they stay integers: a straight step is 10, a diagonal about 10·√2
    /// ≈ 14.
    /// </summary>
    private const int STRAIGHT_COST = 10;
    private const int DIAG_COST = 14;

    private int xAdj;
    private int yAdj;

    private void Awake()
    {
        // Each Awake overwrites Instance, so the last Pathfinding to wake is the one other code
        // reaches.
        Instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void generateArray(Tilemap newTiles)
    {
        tiles = newTiles;

        BoundsInt bounds = tiles.cellBounds;
        // One node per cell of the tilemap's cell bounds, including empty cells.
        array = new Node[bounds.size.x, bounds.size.y];

        // Rounding the center down, then subtracting half the size, gives the bounds' lower
        // corner. For example, a center of 2.5 with size 5 gives 2 - 2 = 0.
        if (bounds.center.x < 0)
        {
            xAdj = Mathf.FloorToInt(bounds.center.x);

        } else
        {
            xAdj = Mathf.FloorToInt(bounds.center.x);
        }

        if (bounds.center.y < 0)
        {
            yAdj = Mathf.FloorToInt(bounds.center.y);
        }
        else
        {
            yAdj = Mathf.FloorToInt(bounds.center.y);

        }

        // Integer division: a size of 5 subtracts 2.
        xAdj -= bounds.size.x/2;
        yAdj -= bounds.size.y/2;


        for (int i = 0; i < array.GetLength(0); i++)
        {
            for (int k = 0; k < array.GetLength(1); k++)
            {
                array[i, k] = new Node(array, i, k);

                // Blocked only where the tile is the exact minimap tile asset. Empty cells and
                // every other tile stay walkable.
                if (tiles.GetTile<Tile>(new Vector3Int(i + xAdj, k + yAdj, 0)) == RoomTemplates.Instance.minimapTile)
                {
                    array[i, k].isWalkable = false;
                }
            }
        }

    }

    /// <summary>
    /// Returns null when no path exists. Each point is the world position CellToWorld gives for the
    /// cell.
    /// </summary>
    public List<Vector2> findVectorPath(Vector2 startPos, Vector2 endPos, bool ignoreStart)
    {

        List<Node> path = findPath(startPos, endPos);

        if (path == null)
        {
            return null;
        }
        else
        {
            List<Vector2> vectorPath = new List<Vector2>();

            foreach (Node node in path)
            {

                Vector3 placement = tiles.CellToWorld(new Vector3Int(node.x + xAdj, node.y + yAdj, 0));
                vectorPath.Add(placement);
            }

            if (ignoreStart)
            {
                // The path always includes the start cell, so this removes the mover's own cell.
                // If start and end share a cell, the result is an empty list.
                vectorPath.RemoveAt(0);
            }

            return vectorPath;
        }
    }

    /// <summary>
    /// Both points must lie inside the generated bounds, or the array index throws.
    /// </summary>
    public List<Node> findPath(Vector2 startPos, Vector2 endPos)
    {

        Vector3Int posN = tiles.WorldToCell(new Vector3(startPos.x, startPos.y, 0));
        Vector3Int posE = tiles.WorldToCell(new Vector3(endPos.x, endPos.y, 0));

        int startX = posN.x - xAdj;
        int startY = posN.y - yAdj;

        int endX = posE.x - xAdj;
        int endY = posE.y - yAdj;

        Node start = array[startX, startY];
        Node end = array[endX, endY];

        open = new List<Node>() { start };
        closed = new List<Node>();


        // If any of the start cell's eight neighbours is blocked, diagonal moves are turned off
        // for this entire search, not just near the start.
        diagAllowed = true;
        foreach (Node node in getNeighbours(start))
        {
            if (!node.isWalkable)
            {
                diagAllowed = false;
                break;
            }
        }

        // Every node is reset, so stale g values and links from an earlier search can't leak in.
        // Only nodes placed in the open list are ever chosen.
        for (int i = 0; i < array.GetLength(0); i++)
        {
            for (int k = 0; k < array.GetLength(1); k++)
            {
                Node node = array[i, k];

                node.g = int.MaxValue;
                node.calculateF();
                node.prevNode = null;

            }
        }

        start.g = 0;
        start.h = calculateDis(start, end);
        start.calculateF();

        // Picks the open node with the lowest f. The search ends when the end node is picked, not
        // when it is first reached.
        while(open.Count > 0)
        {
            Node current = getLowestCost(open);
            if (current == end)
            {
                return calculatePath(end);
            }

            open.Remove(current);
            closed.Add(current);

            foreach (Node node in getNeighbours(current))
            {
                if (closed.Contains(node)) continue;
                if (!node.isWalkable)
                {
                    // Blocked cells go into closed, so later neighbours skip them without checking
                    // again.
                    closed.Add(node);
                    continue;
                }

                // Keeps a route only if it is cheaper than the best one found so far. It then
                // records the parent used by calculatePath.
                int tentGCost = current.g + calculateDis(current, node);
                if (tentGCost < node.g)
                {
                    node.g = tentGCost;
                    node.h = calculateDis(node, end);
                    node.calculateF();
                    node.prevNode = current;

                    if (!open.Contains(node))
                    {
                        open.Add(node);
                    }
                }
            }
        }
        // The open list ran dry, so the end can't be reached.
        return null;
    }

    /// <summary>
    /// The four straight neighbours are always considered within bounds. The four diagonals are
    /// added only while diagAllowed is set.
    /// </summary>
    private List<Node> getNeighbours(Node currNode)
    {
        List<Node> neighbours = new List<Node>();

        if (currNode.x > 0)
        {
            neighbours.Add(array[currNode.x - 1, currNode.y]);

            if (currNode.y > 0 && diagAllowed)
            {
                neighbours.Add(array[currNode.x - 1, currNode.y - 1]);
            }

            if (currNode.y < array.GetLength(1) - 1 && diagAllowed)
            {
                neighbours.Add(array[currNode.x - 1, currNode.y + 1]);
            }
        }

        if (currNode.x < array.GetLength(0) - 1)
        {
            neighbours.Add(array[currNode.x + 1, currNode.y]);

            if (currNode.y > 0 && diagAllowed)
            {
                neighbours.Add(array[currNode.x + 1, currNode.y - 1]);
            }

            if (currNode.y < array.GetLength(1) - 1 && diagAllowed)
            {
                neighbours.Add(array[currNode.x + 1, currNode.y + 1]);
            }
        }

        if (currNode.y > 0)
        {
            neighbours.Add(array[currNode.x, currNode.y - 1]);
        }

        if (currNode.y < array.GetLength(1) - 1)
        {
            neighbours.Add(array[currNode.x, currNode.y + 1]);
        }

        return neighbours;
    }

    /// <summary>
    /// Follows the prevNode links from the end back to the start, then reverses them so the list
    /// runs start to end.
    /// </summary>
    private List<Node> calculatePath(Node endNode)
    {
        List<Node> path = new List<Node>();
        path.Add(endNode);

        Node currNode = endNode;
        while (currNode.prevNode != null)
        {
            path.Add(currNode.prevNode);
            currNode = currNode.prevNode;
        }
        path.Reverse();

        return path;
    }

    /// <summary>
    /// Octile distance. Example: dx 3 and dy 1 give 14·1 + 10·2 = 34.
    /// </summary>
    private int calculateDis(Node a, Node b)
    {
        int x = Mathf.Abs(a.x - b.x);
        int y = Mathf.Abs(a.y - b.y);

        int remaining = Mathf.Abs(x - y);
        return STRAIGHT_COST * remaining + DIAG_COST * Mathf.Min(x, y);
    }

    /// <summary>
    /// Linear scan. On equal f, the node that came first in the list wins.
    /// </summary>
    private Node getLowestCost(List<Node> nodeList)
    {
        Node lowest = nodeList[0];
        foreach (Node node in nodeList)
        {
            if (node.f < lowest.f)
            {
                lowest = node;
            }
        }
        return lowest;
    }

    public void updateArray()
    {
        Vector3Int gridPos = tiles.WorldToCell(GameObject.FindGameObjectWithTag("Player").transform.position);
        // Logs every node's coordinates to the console.
        printArray(array);

    }

    private void printArrayWalkable(Node[,] array)
    {
        // Rows are printed from the highest y down, so the log reads like the map with north at
        // the top. 0 means walkable and 1 means blocked.
        for(int i = array.GetLength(1) - 1; i >= 0; i--)
        {
            string str = "";
            for (int k = 0; k < array.GetLength(0); k++)
            {
                if (array[k, i].isWalkable)
                {
                    str += "0 ";
                } else
                {
                    str += "1 ";
                }
            }
            Debug.Log(str);
        }
    }

    private void printArrayFCost(Node[,] array)
    {
        for (int i = array.GetLength(1) - 1; i >= 0; i--)
        {
            string str = "";
            for (int k = 0; k < array.GetLength(0); k++)
            {
                str += "[" + array[k, i].f + "] ";
            }
            Debug.Log(str);
        }
    }

    private void printArray(Node[,] array)
    {
        for (int i = array.GetLength(1) - 1; i >= 0; i--)
        {
            string str = "";
            for (int k = 0; k < array.GetLength(0); k++)
            {
                str += " " + array[k, i].ToString();
            }
            Debug.Log(str);
        }
    }

    /// <summary>
    /// Set per search by findPath and read by getNeighbours.
    /// </summary>
    bool diagAllowed = true;
}

/// <summary>
/// One grid cell. x and y are its indices in the array, not tilemap coordinates.
/// </summary>
public class Node
{
    public int x { get; private set; }
    public int y { get; private set; }
    private Node[,] arr;

    public bool isWalkable = true;

    /// <summary>
    /// g is the cost from the start, h the distance estimate to the end, and f their sum. f is
    /// updated only when calculateF is called.
    /// </summary>
    public int g;
    public int h;
    public int f;

    /// <summary>
    /// The neighbour this node was reached from on the cheapest known route. It is null for the
    /// start node and after a reset.
    /// </summary>
    public Node prevNode;

    public Node(Node[,] arr, int x, int y)
    {
        this.arr = arr;
        this.x = x;
        this.y = y;
    }

    public void calculateF()
    {
        f = g + h;
    }

    public override string ToString()
    {
        return "(" + x + ", " + y + ")";
    }
}
