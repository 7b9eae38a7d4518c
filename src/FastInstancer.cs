/*
 * Replaces the child MeshRenderers with instanced draws. At Start, each child's shared mesh and
 * world matrix are recorded and its GameObject is destroyed. Every frame, each mesh is then drawn
 * in batches of its matrices. Matrices are grouped by mesh alone, so each mesh uses the material
 * of the first renderer found with it.
 */
using UnityEngine;

using System.Collections.Generic;
using System;

public class FastInstancer:MonoBehaviour {
    MeshRenderer[] objects;
    List<Mesh> meshes;
    Dictionary<Mesh,Tuple<Material,List<Matrix4x4>>> objs;
    void Start() {
        meshes=new List<Mesh>();
        objects=GetComponentsInChildren<MeshRenderer>();
        objs=new Dictionary<Mesh,Tuple<Material,List<Matrix4x4>>>();
        Utils.Modify(objects,delegate (MeshRenderer x) {
            Mesh mesh=x.GetComponent<MeshFilter>().sharedMesh;
            if (!objs.ContainsKey(mesh)) {
                objs.Add(mesh,new Tuple<Material,List<Matrix4x4>>(x.sharedMaterial,new List<Matrix4x4>() { x.transform.localToWorldMatrix }));
                meshes.Add(mesh);
            }
            else {
                objs[mesh].Item2.Add(x.transform.localToWorldMatrix);
            }
            Destroy(x.gameObject);
        });
    }
    void Update() {
        // Only submesh 0 of each mesh is drawn, at most 1023 instances a call.
        Utils.Modify(meshes,x=>{
            List<Matrix4x4> m=objs[x].Item2;
            // The matrix list is split into batches: 2500 matrices give three draws of 1023, 1023
            // and 454.
            for (int i=0;i<m.Count;i+=1023) {
                Graphics.DrawMeshInstanced(x,0,objs[x].Item1,m.GetRange(i,Mathf.Min(1023,m.Count-i)).ToArray());
            }
        });
    }
}
