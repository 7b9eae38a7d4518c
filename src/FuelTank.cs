/*
 * The filler cap of a Canister. The player opens or closes it by interacting within 2 units, which
 * swaps the mesh and plays a sound. As an IFillable it reads and writes the parent Canister's
 * litres. It counts as closed whenever the cap is shut, so FuelPistol attaches to it only while it
 * is open. Open returns Fill without changing anything, and End does nothing.
 */
using UnityEngine;
using System;

public class FuelTank:Raycast,Canister.ICap,IFillable {
    Player pl;
    ItemHighlight highlight;
    Canister can;
    Rigidbody mainRb;

    float castDistance=2f;
    bool open=false;
    public bool isOpen { get { return open; } }
    public float currentLitres { get { return can.litres; } }
    public bool isClosed { get { return !open; } }
    public float maxLitres { get { return can.maxLitres; } }
    public Rigidbody rb { get { return mainRb; } }
    public FillType fillType { get { return can.filltype; } }

    [SerializeField]
    Mesh opened;
    [SerializeField]
    Mesh closed;
    [SerializeField]
    AudioClip openSound;
    [SerializeField]
    AudioClip closeSound;

    [SerializeField]
    MeshFilter rend;

    void Awake() {
        // The fillables' layer, so FuelPistol's overlap sphere can find this tank.
        gameObject.layer=Fillable.layer;
        mainRb=GetComponentInParent<Rigidbody>();
        can=GetComponentInParent<Canister>();
        pl=Sing<Player>.get;
        highlight=gameObject.AddComponent<ItemHighlight>();
        // Index 0 (code 8799) is shown while the cap is shut, and index 1 (code 8800) while it is
        // open. UpdateHighlighter picks the index by open.
        opClose=new ItemDescriptor.Code[][] {
            new ItemDescriptor.Code[] { new ItemDescriptor.Code(8799,"Interact") },
            new ItemDescriptor.Code[] { new ItemDescriptor.Code(8800,"Interact") }
        };
        UpdateHighlighter();
    }

    ItemDescriptor.Code[][] opClose;
    public override void OnRaycast(float dist) {
        if (dist>castDistance) return;
        OpenTank(!open);
    }

    void UpdateHighlighter() {
        highlight.UpdateData(opClose[open?1:0],CursorType.Cap);
    }

    public void OpenTank(bool state) {
        // A request for the current state returns early, so the mesh and sound don't repeat.
        if (open==state) return;
        open=state;
        if (open) {
            rend.sharedMesh=opened;
            pl.PlaySound(openSound,0.1f);
        }
        else {
            rend.sharedMesh=closed;
            pl.PlaySound(closeSound,0.1f);
        }
        UpdateHighlighter();
    }
    public Func<float,bool> Open(bool supportFunnel=false) {
        return Fill;
    }
    public void End() {

    }

    public bool Request() {
        // Uses the same 0.01-litre fullness threshold as Fillable.
        return can.maxLitres-can.litres>0.01f;
    }

    public void Use(float val) {
        can.litres=Mathf.Clamp(can.litres-val,0f,can.maxLitres);
    }

    bool Fill(float value) {
        if (!Request()) return false;
        else {
            // Clamped to the Canister's capacity. For example, with 19.5 of 20 litres, Fill(1)
            // stores 20.
            can.litres=Mathf.Clamp(can.litres+value,0f,can.maxLitres);
            return true;
        }
    }

    /// <summary>
    /// There is no funnel: the default struct has a null pivot, so valid is false.
    /// </summary>
    public Funnel funnel { get { return default(Funnel); } }
    Transform IFillable.transform { get { return transform; } }
}
