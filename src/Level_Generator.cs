/*
 * Keeps an endless field of square tiles around the player by moving a fixed set of tile instances
 * instead of creating new ones. Start builds a grid of (2·veiw_dist+1)² tiles from random stocks
 * prefabs; if the static kvads_insts already holds tiles for this id from an earlier scene, it
 * lays those out again. About every interval seconds while nothing is queued, Update checks
 * whether the player's tile changed and queues each tile now beyond veiw_dist to jump to the far
 * edge. The queue then moves one tile every task_int seconds and gives it a fresh random
 * quarter-turn.
 */
using UnityEngine;
using System.Collections.Generic;

public class Level_Generator : MonoBehaviour {

    /// <summary>
    /// Must hold at least one prefab before Start runs; cash_parts fills it in its Awake.
    /// </summary>
    public Transform[] stocks;
    Transform player;

    public float kvad_size = 1000;
    public float h_level;

    float interval = 0.5f;
    float task_int = 0.05f;
    float scan_time, task_time;

    /// <summary>
    /// Static, and each tile is DontDestroyOnLoad, so tiles outlive scene changes. There are two
    /// slots, so id must be 0 or 1.
    /// </summary>
    static Transform[][] kvads_insts;

    List<Task> task_list = new List<Task>();
    int cur_x, cur_y,
        prev_x, prev_y;

    /// <summary>
    /// With veiw_dist 6 the grid is 13 × 13 = 169 tiles.
    /// </summary>
    public int veiw_dist = 6;

    public int id = 0;

	// Use this for initialization
	void Start () {
        if (kvads_insts == null)
            kvads_insts = new Transform[2][];

        // The player is the root of the first Camera found, so the camera must sit under the
        // moving player object.
        player = (FindObjectOfType(typeof(Camera)) as Camera).transform.root;
        UpdCurXY();
        prev_x = cur_x;
        prev_y = cur_y;

        if (kvads_insts[id] == null)
        {
            kvads_insts[id] = new Transform[(int)System.Math.Pow(veiw_dist * 2 + 1, 2)];
            int k = 0;
            for (int i = -veiw_dist; i <= veiw_dist; i++)
                for (int j = -veiw_dist; j <= veiw_dist; j++)
                {
                    // Each tile gets a random prefab and a random multiple of 90 degrees about the
                    // vertical axis.
                    kvads_insts[id][k] = CreateRandomKvad(cur_x + i, cur_y - j);
                    DontDestroyOnLoad(kvads_insts[id][k].gameObject);
                    k++;
                }
        }
        else
        {
            int k = 0;
            for (int i = -veiw_dist; i <= veiw_dist; i++)
                for (int j = -veiw_dist; j <= veiw_dist; j++)
                {
                    // Reused tiles keep their prefab and are laid out around the world origin with
                    // new random rotations.
                    kvads_insts[id][k].position = new Vector3(i * kvad_size, h_level, j * kvad_size);
                    kvads_insts[id][k].rotation = Quaternion.AngleAxis(90 * Random.Range(0, 4), Vector3.up);
                    k++;
                }
        }
	}



    /// <summary>
    /// A tile that already has a pending move, matched by instance ID, is never queued twice.
    /// </summary>
    void AddTask(int x_, int y_, Transform kv)
    {
        foreach (Task t in task_list)
            if (t.Kvad.GetInstanceID() == kv.GetInstanceID())
                return;

        task_list.Add(new Task(x_, y_, kv));
    }

    /// <summary>
    /// Finds the tile whose centre is nearest on each axis. The cast truncates toward zero, so
    /// negative values are shifted down by one: with kvad_size 1000, x = -700 gives -200/1000 → 0
    /// and then -1, while x = 600 gives 1100/1000 → 1. Returns true when the result differs from
    /// the previous call's.
    /// </summary>
    bool UpdCurXY()
    {
        prev_x = cur_x;
        prev_y = cur_y;

        cur_x = (int)((player.position.x + kvad_size/2) / kvad_size);
        cur_y = (int)((player.position.z + kvad_size/2) / kvad_size);

        if (player.position.x + kvad_size / 2 < 0)
            cur_x--;

        if (player.position.z + kvad_size / 2 < 0)
            cur_y--;

        if (cur_x != prev_x || cur_y != prev_y)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Tiles sit on multiples of kvad_size, so plain division gives their grid index.
    /// </summary>
    void GetKvad(Vector3 tp, out int x, out int y)
    {
        x = (int)(tp.x / kvad_size);
        y = (int)(tp.z / kvad_size);
    }

    Transform CreateRandomKvad(int x, int y)
    {
        return (Transform)Instantiate(
            stocks[Random.Range(0, stocks.Length)],
            new Vector3(x * kvad_size, h_level, y * kvad_size),
            Quaternion.AngleAxis(90 * Random.Range(0, 4), Vector3.up));
    }

    /// <summary>
    /// One pending move of a tile instance to grid cell (X, Y).
    /// </summary>
    struct Task
    {
        int x, y;
        Transform kvad;

        public Task(int x_, int y_, Transform kv)
        {
            x = x_;
            y = y_;
            kvad = kv;
        }

        public int X { get { return x; } }
        public int Y { get { return y; } }
        public Transform Kvad { get { return kvad; } }
    }

	// Update is called once per frame
	void Update () {
        // The queue runs every task_int seconds. scan_time adds up those ticks, so a rescan comes
        // about every interval seconds.
        task_time += Time.deltaTime;
        if (task_time > task_int)
        {
            scan_time += task_time;
            task_time = 0;

            if (task_list.Count > 0)
            {
                // Only the head of the queue is handled per tick, found in the array by a linear
                // search.
                for (int i = 0; i < kvads_insts[id].Length; i++)
                    if (kvads_insts[id][i].GetInstanceID() == task_list[0].Kvad.GetInstanceID())
                    {
                        kvads_insts[id][i].position = new Vector3(task_list[0].X * kvad_size, h_level, task_list[0].Y * kvad_size);

                        kvads_insts[id][i].rotation = Quaternion.AngleAxis(90 * Random.Range(0, 4), Vector3.up);

                        task_list.RemoveAt(0);
                        break;
                    }
            }
        }

        // Scans wait for an empty queue, so a new scan never overlaps moves that are still
        // pending.
        if (scan_time > interval && task_list.Count == 0)
        {
            scan_time = 0;

            if (UpdCurXY())
            {
                print("cx=" + cur_x + "  cy=" + cur_y);

                for (int i = 0; i < kvads_insts[id].Length; i++)
                {
                    int x, y;
                    GetKvad(kvads_insts[id][i].position, out x, out y);

                    // Example with veiw_dist 6: when cur_x goes from 0 to 1, the tile at x = -6
                    // has cur_x - x = 7, so it is sent to x = 7, the new leading column, and keeps
                    // its y.
                    if (Mathf.Abs(x - cur_x) > veiw_dist || Mathf.Abs(y - cur_y) > veiw_dist)
                    {

                        print("x=" + x + "  y=" + y);

                        // A tile out of range on both axes jumps to the diagonally opposite corner
                        // of the view square.
                        if (cur_x - x > veiw_dist && cur_y - y > veiw_dist)
                        {
                            AddTask(cur_x + veiw_dist, cur_y + veiw_dist, kvads_insts[id][i]);
                        }
                        else if (cur_x - x < -veiw_dist && cur_y - y < -veiw_dist)
                        {
                            AddTask(cur_x - veiw_dist, cur_y - veiw_dist, kvads_insts[id][i]);
                        }
                        else if (cur_x - x > veiw_dist && cur_y - y < -veiw_dist)
                        {
                            AddTask(cur_x + veiw_dist, cur_y - veiw_dist, kvads_insts[id][i]);
                        }
                        else if (cur_x - x < -veiw_dist && cur_y - y > veiw_dist)
                        {
                            AddTask(cur_x - veiw_dist, cur_y + veiw_dist, kvads_insts[id][i]);
                        }
                        else
                        {

                            // Otherwise only the out-of-range axis changes.
                            if (cur_x - x > veiw_dist)
                                AddTask(cur_x + veiw_dist, y, kvads_insts[id][i]);

                            if (cur_x - x < -veiw_dist)
                                AddTask(cur_x - veiw_dist, y, kvads_insts[id][i]);

                            if (cur_y - y > veiw_dist)
                                AddTask(x, cur_y + veiw_dist, kvads_insts[id][i]);

                            if (cur_y - y < -veiw_dist)
                                AddTask(x, cur_y - veiw_dist, kvads_insts[id][i]);
                        }
                    }
                }
            }
        }
	}
}
