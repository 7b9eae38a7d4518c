/*
 * Lays out mesh renderers on a flat rectangular region by guillotine best-fit packing of their X/Z
 * footprints, then moves their transforms into place. Start groups renderers that share a mesh
 * into stacks no taller than a height cap and keeps one representative per stack. It sorts the
 * representatives by footprint area and seeds one free area covering the whole region. Pack puts
 * each representative in the smallest free area it fits and splits that area into two leftovers.
 * PackItems or Add then moves the transforms and stacks a column's extra renderers on top. Start
 * must run first, since it creates every list and dictionary, and the free areas persist across
 * later Add and Delete calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public struct BinPacking
{
    /// <summary>
    /// Free rectangle on the packing plane: pos is its lower corner and size its extent, with x
    /// mapping to world X and y to world Z when an item is placed.
    /// </summary>
    public struct PutArea
    {
        public Vector2 pos;
        public Vector2 size;
        public PutArea(Vector2 p, Vector2 s)
        {
            pos = p;
            size = s;
        }
    }

    /// <summary>
    /// One placement: pos is the corner copied from the chosen free area and rot is 0 or 90 degrees
    /// about the up axis. putar holds that corner with the item's footprint as size, swapped when
    /// rotated, and Delete hands it back as free space.
    /// </summary>
    public struct ResultRect
    {
        public Bounds bnd;
        public MeshRenderer rend;
        public Vector2 pos;
        public int rot;
        public PutArea putar;

        public ResultRect(PutArea p, Bounds b, MeshRenderer rend, Vector2 pos, int rot)
        {
            putar = p;
            bnd = b;
            this.rend = rend;
            this.pos = pos;
            this.rot = rot;
        }

    }

    /// <summary>
    /// Stack of renderers sharing one mesh: mainRend is packed on the plane and rends are placed
    /// above it, while allheight sums the heights taken so far, the main one included.
    /// </summary>
    private class ColumnData
    {
        public MeshRenderer mainRend;
        public Bounds bound;
        public List<MeshRenderer> rends = new List<MeshRenderer>();
        public float allheight;
        public bool AddRenderer(float maxheight, MeshRenderer rende, float ySize)
        {
            // Refuses when the stack would pass maxheight; e.g. with maxheight 3, allheight 2 and
            // ySize 1.5 the sum 3.5 is too tall, and Start then opens a new column.
            if (allheight + ySize > maxheight) return false;
            rends.Add(rende);
            allheight += ySize;
            return true;
        }
    }
    MeshRenderer[] rnds;
    Bounds[] bnds;
    List<PutArea> putAreas;
    List<ResultRect> results;
    Dictionary<MeshRenderer, ColumnData> column;
    /// <summary>
    /// Smallest footprint among the packed items; PackOne discards leftover areas smaller than
    /// this.
    /// </summary>
    float minArea;
    Vector3 startpos;
    public bool started;
    /// <summary>
    /// Placements made by Add, so Delete can return their footprint to the free list.
    /// </summary>
    Dictionary<MeshRenderer, ResultRect> addKeys;
    /// <summary>
    /// Needs a non-empty renderers array, since the smallest footprint is read from the last sorted
    /// bound.
    /// </summary>
    public void Start(
        Vector3 stpos,
        float maxheight,
        Vector2 putArea,
        MeshRenderer[] renderers)
    {
        started = true;
        startpos = stpos;
        column = new Dictionary<MeshRenderer, ColumnData>();
        putAreas = new List<PutArea>();
        results = new List<ResultRect>();
        putAreas.Add(new PutArea(new Vector2(), putArea));
        List<MeshRenderer> rs = new List<MeshRenderer>();
        List<Bounds> bs = new List<Bounds>();
        Dictionary<Mesh, ColumnData> cols = new Dictionary<Mesh, ColumnData>();
        bnds = renderers.Select(x => x.bounds).ToArray();
        for (int i = 0; i < bnds.Length; i++)
        {
            // An item taller than half the cap can never have a second copy stacked on it, so it
            // is packed alone with no column.
            if (bnds[i].size.y * 2 > maxheight)
            {
                rs.Add(renderers[i]);
                bs.Add(bnds[i]);
                continue;
            }

            MeshFilter f = renderers[i].GetComponent<MeshFilter>();
            Mesh m = f.sharedMesh;

            if (cols.ContainsKey(m))
            {
                // When this mesh's current column is full, it moves to the finished set and this
                // renderer starts a new column that is also packed on the plane.
                if (!cols[m].AddRenderer(maxheight, renderers[i], bnds[i].size.y))
                {
                    ColumnData oldc = cols[m];
                    cols.Remove(m);
                    column.Add(oldc.mainRend, oldc);

                    cols.Add(m, new ColumnData
                    {
                        mainRend = renderers[i],
                        bound = bnds[i],
                        allheight = bnds[i].size.y
                    });
                    rs.Add(renderers[i]);
                    bs.Add(bnds[i]);
                }
            }
            else
            {
                ColumnData cr = new ColumnData
                {
                    mainRend = renderers[i],
                    bound = bnds[i],
                    allheight = bnds[i].size.y
                };
                cols.Add(m, cr);
                rs.Add(cr.mainRend);
                bs.Add(cr.bound);
            }

        }
        // Columns still open at the end are finished here; a mesh seen only once becomes a column
        // with no stacked renderers.
        foreach (var item in cols.Values)
        {
            column.Add(item.mainRend, item);
        }
        // Both arrays are sorted descending by X*Z footprint so larger items are placed first, and
        // Pack reads index i of each together.
        rnds = rs.OrderByDescending(x =>
        {
            Bounds b = x.bounds;
            return b.size.x * b.size.z;
        }).ToArray();
        bnds = bs.OrderByDescending(x => x.size.x * x.size.z).ToArray();
        minArea = bnds[bnds.Length - 1].size.x * bnds[bnds.Length - 1].size.z;
        addKeys = new Dictionary<MeshRenderer, ResultRect>();

    }
    public bool Add(MeshRenderer rend)
    {
        ResultRect result;
        if (PackOne(rend, rend.bounds, null, out result))
        {
            // Removing before adding means a renderer added twice keeps only its latest placement
            // instead of throwing on the duplicate key.
            addKeys.Remove(rend);
            addKeys.Add(rend, result);
            PackOneItem(result, startpos);
            return true;
        }
        return false;
    }
    public bool Delete(MeshRenderer rend)
    {
        if (!addKeys.ContainsKey(rend)) return false;

        var res = addKeys[rend];
        addKeys.Remove(rend);
        // Only the item's own footprint is freed; the leftover splits made when it was placed stay
        // as separate free areas.
        putAreas.Add(res.putar);
        return true;
    }

     /// <summary>
     /// Groups free-area indexes by shared vertical extent (pos.y with size.y) and by shared
     /// horizontal extent (pos.x with size.x), so areas in the same row or column band share one
     /// list.
     /// </summary>
     private void MergeAreas()
    {
        List<PutArea> leftPutAreas = new List<PutArea>();
        Dictionary<Vector2, List<int>> sizePutAreaIndexes = new Dictionary<Vector2, List<int>>();
        Dictionary<Vector2, List<int>> posPutAreaIndexes = new Dictionary<Vector2, List<int>>();
        int allPutAreaCount = putAreas.Count;

        for (int i = 0; i < allPutAreaCount; i++)
        {
            PutArea area = putAreas[i];
            Vector2 sizeArea = new Vector2(area.pos.y, area.size.y);
            Vector2 posArea = new Vector2(area.pos.x, area.size.x);

            if (posPutAreaIndexes.ContainsKey(posArea))
            {
                posPutAreaIndexes[posArea].Add(i);
            }
            else
            {
                List<int> putAreaPosIndexes = new List<int>();
                putAreaPosIndexes.Add(i);
                posPutAreaIndexes.Add(posArea, putAreaPosIndexes);
            }

            if (sizePutAreaIndexes.ContainsKey(sizeArea))
            {
                sizePutAreaIndexes[sizeArea].Add(i);
            }
            else
            {
                List<int> putAreaSizeIndexes = new List<int>();
                putAreaSizeIndexes.Add(i);
                sizePutAreaIndexes.Add(sizeArea, putAreaSizeIndexes);
            }
        }
    }

    /// <summary>
    /// Best fit: among the free areas that hold the footprint, either unrotated or turned 90
    /// degrees, the smallest wins, and the first listed wins a tie. The item takes that area's
    /// lower corner and the remainder is cut into two rectangles. The consumed area and each kept
    /// leftover are appended to outPuts when it is not null.
    /// </summary>
    private bool PackOne(MeshRenderer ren, Bounds bn, List<PutArea> outPuts, out ResultRect result)
    {
        result = default;
        int index = Int32.MaxValue;
        float bestArea = Int32.MaxValue;
        bool rot = false;
        Vector2 ysize = new Vector2(bn.size.x, bn.size.z);
        for (int i = 0; i < putAreas.Count; i++)
        {
            PutArea p = putAreas[i];
            bool rv = false;
            float area = Int32.MaxValue;

            // A 0.005 tolerance lets slightly larger footprints count as fitting; the rotated test
            // runs only when the unrotated one fails.
            if (ysize.x - p.size.x <= 0.005f && ysize.y - p.size.y <= 0.005f)
            {
                area = p.size.x * p.size.y;
                rv = false;
            }
            else if (ysize.x - p.size.y <= 0.005f && ysize.y - p.size.x <= 0.005f)
            {
                area = p.size.x * p.size.y;
                rv = true;
            }

            // An area that fits in neither orientation keeps Int32.MaxValue and never beats the
            // initial bestArea, so index stays unset when nothing fits.
            if (area < bestArea)
            {
                bestArea = area;
                index = i;
                rot = rv;
            }

        }
        if (index == Int32.MaxValue)
        {
            return false;
        }
        var ysiz = rot ? new Vector2(ysize.y, ysize.x) : ysize;
        var ptar = putAreas[index];
        var pt = ptar;
        pt.size = ysiz;
        result = new ResultRect(pt, bn, ren, putAreas[index].pos, rot ? 90 : 0);
        if (outPuts != null) outPuts.Add(ptar);
        putAreas.RemoveAt(index);
        // Guillotine split, e.g. an area at (0,0) of size 10x8 with a 4x3 item leaves a right
        // strip at (4,0) of size 6x3 and a top strip at (0,3) of size 10x5 spanning the full
        // width.
        var newAreas = new PutArea[]
        {
            new PutArea
            (
                new Vector2(ptar.pos.x + ysiz.x,ptar.pos.y),
                new Vector2(ptar.size.x - ysiz.x,ysiz.y)
            ),
            new PutArea(new Vector2(ptar.pos.x,ysiz.y + ptar.pos.y),new Vector2(ptar.size.x,ptar.size.y - ysiz.y))
        };

        for (int i = 0; i < 2; i++)
        {
            float area = newAreas[i].size.x * newAreas[i].size.y;
            // Leftovers smaller than the smallest item can hold nothing and are dropped; a strip
            // made negative by the tolerance has negative area and is dropped too.
            if (area >= minArea)
            {
                putAreas.Add(newAreas[i]);
                if (outPuts != null) outPuts.Add(newAreas[i]);
            }
        }
        return true;
    }

    /// <summary>
    /// Tries each representative in descending footprint order; failures go to exbounds and
    /// successes are appended to the results field, which keeps earlier entries and is itself
    /// returned.
    /// </summary>
    public List<ResultRect> Pack(out List<MeshRenderer> exbounds, out List<PutArea> outPuts)
    {
        exbounds = new List<MeshRenderer>();
        outPuts = new List<PutArea>();
        for (int i = 0; i < bnds.Length; i++)
        {
            ResultRect result;
            if (!PackOne(rnds[i], bnds[i], outPuts, out result))
            {
                exbounds.Add(rnds[i]);
                continue;
            }
            results.Add(result);
        }

        return results;
    }

    /// <summary>
    /// Measures the pivot-to-center offset as is and after a temporary 90-degree turn, then rotates
    /// by r.rot and sets the position so the bounds' corner lands at startpos plus r.pos, bottom at
    /// startpos' height. At rot 90 the X and Z extents swap; e.g. extents x 1 and z 2 place the
    /// center 2 along X and 1 along Z from the corner.
    /// </summary>
    private void PackOneItem(ResultRect r, Vector3 startpos)
    {
        Vector3 normOfs = default;
        Vector3 rnormOfs = default;
        normOfs = r.bnd.center - r.rend.transform.position;
        r.rend.transform.Rotate(Vector3.up, 90);
        rnormOfs = r.rend.bounds.center - r.rend.transform.position;
        r.rend.transform.Rotate(Vector3.up, -90);
        // Bounds are read again here, so placement uses the renderer's current size rather than
        // the one captured in Start.
        r.bnd = r.rend.bounds;
        Bounds bn = r.bnd;
        // Rotate adds to the current rotation rather than setting it.
        r.rend.transform.Rotate(Vector3.up, r.rot);
        r.rend.transform.position = startpos + new Vector3(r.pos.x + (r.rot == 90 ? bn.extents.z : bn.extents.x), 0, r.pos.y + (r.rot == 90 ? bn.extents.x : bn.extents.z)) - (r.rot == 90 ? rnormOfs : normOfs) + Vector3.up * bn.extents.y;
        if (column.ContainsKey(r.rend))
        {
            var m = r.rend;
            var col = column[m];
            int cc = col.rends.Count;
            for (int i = 0; i < cc; i++)
            {
                // Each stacked renderer sits one main height above the previous one and copies the
                // main's rotation.
                col.rends[i].transform.position = m.transform.position + Vector3.up * (bn.size.y * (i + 1));
                col.rends[i].transform.rotation = m.transform.rotation;
            }
        }

    }
    /// <summary>
    /// Only the original exbounds entries are looked up, so renderers appended from columns are not
    /// checked again; an unplaced column reports all its stacked renderers as unplaced.
    /// </summary>
    public void PackItems(out List<MeshRenderer> exbounds, out List<PutArea> outPuts)
    {
        var packed = Pack(out exbounds, out outPuts);
        int c = packed.Count;

        for (int i = 0; i < c; i++)
        {

            PackOneItem(packed[i], startpos);
        }
        int ex = exbounds.Count;
        for (int i = 0; i < ex; i++)
        {
            if (column.ContainsKey(exbounds[i]))
            {
                exbounds.AddRange(column[exbounds[i]].rends);
            }
        }
    }
}
