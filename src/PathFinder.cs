/*
 * Builds a four-connected grid graph of walkable points between the two corners and answers path
 * queries on it with breadth-first search. SetListOfObstacles must run before Start, because Start
 * drops every grid point inside an obstacle and Update draws the obstacles. FindPath snaps both
 * endpoints to their nearest nodes, runs BFS, and returns node positions from start to goal
 * followed by the exact destination. BFS writes parent links into the shared nodes and clears them
 * afterwards, so each search starts clean.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PathFinder : MonoBehaviour
{
    public Vector2 lowerLeftCorner;
    public Vector2 upperRightCorner;

    /// <summary>
    /// Grid spacing in world units, and also the distance at which two nodes count as neighbors.
    /// </summary>
    public float stepSize = 1.0f;

    private Rect[] obstacles;

    private List<Node> nodes = new List<Node>();

    private List<Vector2> testPath;

    /// <summary>
    /// Graph vertex; parent is scratch space used only during BFS to rebuild the path.
    /// </summary>
    public class Node
    {
        public Vector2 pos;
        public List<Node> neighbors;
        public Node parent;
    }

    void Update()
    {
        if (Debug.isDebugBuild)
        {
            // Each obstacle is drawn as its outline plus both diagonals, for one frame.
            foreach (var o in obstacles)
            {
                var corner1 = o.min;
                var corner2 = o.min + new Vector2(o.width, 0f);
                var corner3 = o.max;
                var corner4 = o.min + new Vector2(0, o.height);
                Debug.DrawLine(corner1, corner2, Color.white, 0f, false);
                Debug.DrawLine(corner2, corner3, Color.white, 0f, false);
                Debug.DrawLine(corner3, corner4, Color.white, 0f, false);
                Debug.DrawLine(corner4, corner1, Color.white, 0f, false);
                Debug.DrawLine(corner1, corner3, Color.white, 0f, false);
                Debug.DrawLine(corner4, corner2, Color.white, 0f, false);
            }

            foreach (var node in nodes)
            {
                // Each edge is stored on both of its endpoints, so it is drawn twice.
                foreach (var neighbor in node.neighbors)
                {
                    Debug.DrawLine(node.pos, neighbor.pos, Color.gray, 0f);
                }
            }
        }
    }

    public void SetListOfObstacles(List<Rect> listOfRectangles)
    {
        obstacles = new Rect[listOfRectangles.Count];
        // Copies into a fresh array, so later changes to the caller's list do not affect the grid.
        listOfRectangles.CopyTo(obstacles);
    }

    void Start()
    {
        // Bounds are inclusive: corners (0,0) and (2,1) with stepSize 1 give x = 0, 1, 2 and y =
        // 0, 1, six candidate points. Positions come from repeated float addition, so they can
        // drift slightly from exact multiples.
        for (var y = lowerLeftCorner.y; y <= upperRightCorner.y; y += stepSize)
        {
            for (var x = lowerLeftCorner.x; x <= upperRightCorner.x; x += stepSize)
            {
                var thisPos = new Vector2(x, y);

                if (!IsInsideObstacle(thisPos))
                {
                    var node = new Node();
                    node.pos = thisPos;
                    node.neighbors = new List<Node>();
                    nodes.Add(node);
                }
            }
        }

        // build graph based on implicit neighbors determined by distances between nodes
        foreach (var node in nodes)
        {
            // Only the four axis-aligned points one step away can become neighbors; a point
            // removed by an obstacle leaves no edge.
            Node left = FindNodeByPosition(node.pos + new Vector2(-stepSize, 0));
            Node right = FindNodeByPosition(node.pos + new Vector2(stepSize, 0));
            Node up = FindNodeByPosition(node.pos + new Vector2(0, stepSize));
            Node down = FindNodeByPosition(node.pos + new Vector2(0, -stepSize));

            if (left != null)
            {
                node.neighbors.Add(left);
            }
            if (right != null)
            {
                node.neighbors.Add(right);
            }
            if (up != null)
            {
                node.neighbors.Add(up);
            }
            if (down != null)
            {
                node.neighbors.Add(down);
            }
        }


        Debug.Log("PathFinder created " + nodes.Count + " nodes.");

        foreach (var node in nodes)
        {
            Debug.Log("node: " + node.pos);
        }
    }

    public List<Vector2> FindPath(Vector2 from, Vector2 to)
    {
        var result = new List<Vector2>();

        // The endpoints need not lie on the grid; each snaps to the nearest walkable node.
        var startNode = FindClosestNode(from);
        var goalNode = FindClosestNode(to);
        var pathNodes = BFS(startNode, goalNode);

        // BFS returns the path in goal-to-start order, so it is walked backwards.
        for (int i = pathNodes.Count - 1; i >= 0; --i)
        {
            result.Add(pathNodes[i].pos);
        }

        result.Add(to);

        return result;
    }

    private Node FindClosestNode(Vector2 pos)
    {
        float dist = float.PositiveInfinity;
        Node closestNode = null;
        foreach (var node in nodes)
        {
            // Squared distance ranks the nodes the same way as distance. On ties the earlier node
            // wins, and with no nodes the result is null.
            var d = (node.pos - pos).sqrMagnitude;
            if (d < dist)
            {
                dist = d;
                closestNode = node;
            }
        }
        return closestNode;
    }

    private bool IsInsideObstacle(Vector2 pos)
    {
        return obstacles.Any(o => o.Contains(pos));
    }

    private Node FindNodeByPosition(Vector2 pos)
    {
        foreach (var node in nodes)
        {
            // Matching within 0.1 instead of exactly tolerates the drift from accumulated float
            // steps.
            if ((node.pos - pos).magnitude <= 0.1f)
            {
                return node;
            }
        }
        return null;
    }

    private List<Node> BFS(Node from, Node to)
    {
        var result = new List<Node>();

        // queue for pending nodes
        var fringe = new List<Node>();
        // list for visited nodes
        var visited = new List<Node>();

        // enqueue start node
        visited.Add(from);
        // The start node never gets a parent, so the walk back from the goal stops there.
        fringe.Add(from);

        Node currentNode = null;

        // iterate until queue empties out or goal node is found
        while (fringe.Count > 0)
        {
            // dequeue next node to inspect
            currentNode = fringe[0];
            // Taking from the front makes the list act as a FIFO queue.
            fringe.RemoveAt(0);

            // check if current node is the goal
            if (ReferenceEquals(currentNode, to))
                break;

            // iterate over node's neighbours
            foreach (var n in currentNode.neighbors)
            {
                // skip neighbour nodes that have already been visited
                if (visited.Contains(n))
                    continue;

                // mark neighbor as visited
                visited.Add(n);
                // Nodes are marked visited when they are queued, so the first node to reach a
                // neighbor becomes its parent. Because BFS expands in order of hop count,
                // following the parents gives a path with the fewest steps.
                n.parent = currentNode;
                fringe.Add(n);
            }
        }

        // build result list from goal by continuously jumping to parent nodes
        while (currentNode != null)
        {
            result.Add(currentNode);
            currentNode = currentNode.parent;
        }

        // Clears every parent link so the next search does not follow stale ones.
        foreach (var node in nodes)
        {
            node.parent = null;
        }
        return result;
    }
}
