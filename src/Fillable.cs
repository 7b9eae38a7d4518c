/*
 * A container that a filler works with through IFillable. Open uncovers the opening and returns
 * Fill, and End covers it again. Fill and Use change the litres, clamped to the range 0 to
 * maxCapacity. In Batch mode the opening is shown through a Cap, and in Separately mode by
 * toggling cap_obj's renderer. Fuel added through Fill is also reported to GlobalLoader.
 */
using System;
using UnityEngine;

/// <summary>
/// An optional funnel mount. It counts as present only when a pivot was found.
/// </summary>
public struct Funnel {
    public bool valid { get { return pivot!=null; } }
    public Transform pivot;
}

public class Fillable:MonoBehaviour,IFillable {
    public const int layer=11;
    ItemHighlight highlighter;
    public int id;
    Cap cap;

    public FillType filltyp;
    public FillType fillType { get { return filltyp; } }
    public CapMode capMode=CapMode.Separately;
    public float maxCapacity=4f;
    public float maxLitres { get { return maxCapacity; } }
    float litres=10f;
    public float currentLitres { get { return litres; } }

    public MeshFilter mainfilter;
    public MeshRenderer cap_obj;
    public bool closed=false;
    public bool isClosed { get { return closed; } }

    Rigidbody rigid;
    public Rigidbody rb { get { return rigid; } }

    Funnel funnelObj;
    public Funnel funnel { get { return funnelObj; } }

    void Start() {
        gameObject.layer=layer;
        // The pivot is the first child of a child named "funnel". With no such child, pivot stays
        // null and funnel.valid is false.
        funnelObj.pivot=transform.Find("funnel")?.GetChild(0);
        if ((highlighter=GetComponent<ItemHighlight>())==null) {
            highlighter=gameObject.AddComponent<ItemHighlight>();
        }
        highlighter.outlined=false;
        highlighter.SetData(2.6f,new ItemDescriptor.Code[] { },CursorType.Cap,new string[] { Tags.interact });

        var pl=Sing<Player>.get;
        // Prompt 7210 shows only while the player holds a Canister whose filltype matches this
        // container's.
        highlighter.AddConditionedData(7210,new ItemDescriptor.Code[] { new ItemDescriptor.Code(7210,"MouseHit") },x => {
            Item item;
            return (item=pl.GetCurrentItem())!=null&&item.GetComponent<Canister>()!=null&&item.GetComponent<Canister>().filltype==filltyp;
        });

        rigid=GetComponent<Rigidbody>();
        // In Batch mode the Cap starts closed, and Open and End then toggle it.
        if (capMode==CapMode.Batch) {
            cap=new Cap(mainfilter,id,Cap.Tag.Other,cap_obj.gameObject);
            cap.OpenTank(false);
        }
    }
    
    public void Close(bool state) {
        closed=state;
    }

    public Func<float,bool> Open(bool supportFunnel=false) {
        if (capMode==CapMode.Batch) {
            cap.OpenTank(true);
        }
        if (capMode==CapMode.Separately) {
            cap_obj.enabled=false;
        }
        if (funnelObj.valid) funnelObj.pivot.parent.gameObject.SetActive(supportFunnel);
        return Fill;
    }
    public void End() {
        if (capMode==CapMode.Batch) {
            cap.OpenTank(false);
        }
        if (capMode==CapMode.Separately) {
            cap_obj.enabled=true;
        }
        if (funnelObj.valid) funnelObj.pivot.parent.gameObject.SetActive(false);
    }

    public bool Request() {
        // The container counts as full when less than 0.01 litres of room remain, the same
        // threshold Fill uses.
        return maxCapacity-litres>0.01f;
    }

    public void Use(float val) {
        litres=Mathf.Clamp(litres-val,0f,maxCapacity);
    }

    bool Fill(float value) {
        if (maxCapacity-litres<=0.01f) {
            return false;
        }
        else {
            float before=litres;
            litres=Mathf.Clamp(litres+value,0f,maxCapacity);
            // Only the amount actually added after clamping is reported. For example, with 3.9 of
            // 4 litres, Fill(0.5) reports 0.1.
            if (filltyp==FillType.Fuel) Sing<GlobalLoader>.get.CollectFuel(litres-before);
            return true;
        }
    }

    Transform IFillable.transform { get { return transform; } }

    /// <summary>
    /// Gives save code direct read and write access to the private litre count. SetLitres does no
    /// clamping.
    /// </summary>
    public struct CarSaveData {
        public CarSaveData(Fillable fl) {
            fill=fl;
        }
        public void SetLitres(float litres) {
            fill.litres=litres;
        }
        public float GetLitres() {
            return fill.litres;
        }
        Fillable fill;
    }
}
