using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps each registered CellLOD in the grid cell of its position and shows those within their
/// cellView cells of the player's cell, hiding the others.
/// </summary>
public class CellLODManager : MonoBehaviour
{
    public class Cell
    {
        public int x, z;
        public List<CellLOD> lods = new List<CellLOD>();
    }

    [SerializeField]
    float cellSize = 20f;
    Dictionary<(int, int), Cell> cells = new Dictionary<(int, int), Cell>();
    Dictionary<CellLOD, float> pending = new Dictionary<CellLOD, float>();

    /// <summary>
    /// The lod takes the cell of its position delay seconds from now.
    /// </summary>
    public void RegisterCellLOD(CellLOD lod, float delay)
    {
        DestroyCellLOD(lod);
        pending[lod] = Time.time + delay;
    }

    public void DestroyCellLOD(CellLOD lod)
    {
        pending.Remove(lod);
        if (lod.mycell != null)
        {
            lod.mycell.lods.Remove(lod);
            lod.mycell = null;
        }
    }

    public void DestroyCellLODTotal(CellLOD lod)
    {
        DestroyCellLOD(lod);
    }

    (int, int) Key(Vector3 pos)
    {
        return (Mathf.FloorToInt(pos.x / cellSize), Mathf.FloorToInt(pos.z / cellSize));
    }

    void Update()
    {
        foreach (CellLOD lod in pending.Where(x => x.Value <= Time.time).Select(x => x.Key).ToList())
        {
            pending.Remove(lod);
            var key = Key(lod.transform.position);
            if (!cells.TryGetValue(key, out Cell cell))
            {
                cells[key] = cell = new Cell { x = key.Item1, z = key.Item2 };
            }
            cell.lods.Add(lod);
            lod.mycell = cell;
        }
        var pl = Key(Sing<Player>.get.transform.position);
        foreach (Cell cell in cells.Values)
        {
            foreach (CellLOD lod in cell.lods.ToArray())
            {
                lod.Show(Mathf.Abs(cell.x - pl.Item1) <= lod.cellView && Mathf.Abs(cell.z - pl.Item2) <= lod.cellView);
            }
        }
    }
}
