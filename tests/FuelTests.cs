/*
 * Exercises canisters, fuel tanks, fillable inlets, the station's fuel pistol and CellLOD
 * visibility. A player built by the Scene helpers presses Controls keys while the test steps
 * frames or engine time. Can and Inlet assemble the child objects (cap, pivot, poil, lid) these
 * components are given. Can builds its object inactive, so Canister starts only after its children
 * and fill type are set. The save test writes save.json to the persistent data path and deletes
 * it. The CellLOD tests first create a CellLODManager object.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FuelTests : Scene
{
    /// <summary>
    /// Unit vector, scaled for box sizes.
    /// </summary>
    static readonly Vector3 V = Vector3.one;

    // A canister as a scene holds it: cap (or tank), fill pivot and particles.
    static Canister Can(string name, FillType type, Vector3 pos, GameObject cap = null)
    {
        // Kept inactive until the end, so Awake on the added components sees the cap, pivot,
        // particles and filltype.
        var go = Box(name, V * 0.3f, pos).gameObject;
        go.SetActive(false);
        (cap ?? Make("cap", pos + Vector3.up * 0.2f)).transform.SetParent(go.transform);
        Make("pivot", pos + Vector3.up * 0.2f, go.transform);
        Make("poil", pos, go.transform).AddComponent<ParticleSystem>();
        foreach (var t in new[] { typeof(BoxCollider), typeof(Rigidbody), typeof(AudioSource), typeof(Item) }) go.AddComponent(t);
        var can = go.AddComponent<Canister>();
        can.filltype = type;
        go.SetActive(true);
        return can;
    }

    static Fillable Inlet(FillType type, CapMode mode, Vector3 pos)
    {
        var go = Box("inlet", V * 0.2f, pos).gameObject;
        go.AddComponent<BoxCollider>();
        var fl = go.AddComponent<Fillable>();
        fl.filltyp = type;
        fl.capMode = mode;
        // The tests read this lid's enabled flag as the cap being on.
        fl.cap_obj = Box("lid", V * 0.1f, pos, parent: go.transform);
        return fl;
    }

    [Fact]
    public void CanisterPoursIntoAFillableUnlessEmptyOrFull()
    {
        var pl = MakePlayer();
        var label = Make("label", default, Make("shower").AddComponent<DataShower>().transform);
        label.AddComponent<Text>();
        label.AddComponent<PoilDescriptor>();
        label.SetActive(false);
        var error = new GameObject("error", typeof(Text), typeof(ErrorHandler)).GetComponent<Text>();
        var can = Can("can", FillType.Oil, new Vector3(0, 0.7f, 1.5f));
        var cap = can.transform.Find("cap").gameObject;
        var fl = Inlet(FillType.Oil, CapMode.Separately, new Vector3(0, 0.3f, 2));
        // Interact while looking at the can takes it into the hand before the player aims at the
        // inlet.
        Look(pl, can.transform.position);
        Press(Controls.Interact);
        Look(pl, fl.transform.position);
        Assert.Equal("[MouseHit] pour", pl.prompt);
        // The inlet starts at 3.5 of 4.00 litres, leaving room for 0.5.
        new Fillable.CarSaveData(fl).SetLitres(3.5f);
        Input.SetKey(Controls.MouseHit, true);
        Frames(40);
        // Forty frames into holding the button, the can's cap is off and the inlet's lid is
        // disabled.
        Assert.False(cap.activeInHierarchy || fl.cap_obj.enabled);
        Assert.Equal($"{can.litres:0.00} L > {fl.currentLitres:0.00} / 4.00 L", label.GetComponent<Text>().text);
        Engine.Frames(2.4f);
        // After 2.4 more seconds the inlet is at capacity, its lid is back and the label is
        // hidden.
        Assert.True(fl.currentLitres > 3.99f && fl.cap_obj.enabled && !label.activeInHierarchy);
        // Litres only move between the two, so together with the inlet's starting 3.5 the total
        // stays 7.5.
        Assert.Equal(7.5f, can.litres + fl.currentLitres, 3);
        Engine.Frames(0.4f);
        // Once pouring ends, the cap returns and the can goes back to its hand position.
        Assert.True(cap.activeInHierarchy && can.transform.localPosition == can.GetComponent<Item>().handPos);
        Input.SetKey(Controls.MouseHit, false);

        // A pour into the full inlet shows one message id. Once the can holds 0, the other id is
        // shown instead, even though the inlet is still full.
        Press(Controls.MouseHit);
        Assert.Equal(Language.ReadSentence(8810, true), error.text);
        Engine.Frames(2.4f);
        can.litres = 0;
        Press(Controls.MouseHit);
        Assert.Equal(Language.ReadSentence(8809, true), error.text);
    }

    [Fact]
    public void FuelTankTogglesItsCapWithinTwo()
    {
        var pl = MakePlayer();
        var tank = Make("tank", new Vector3(0, 0.7f, 1.5f));
        tank.SetActive(false);
        tank.AddComponent<BoxCollider>().size = V * 0.1f;
        var ft = tank.AddComponent<FuelTank>();
        Set(ft, "rend", tank.AddComponent<MeshFilter>());
        // The tank is passed as the canister's cap, so it becomes the can's child.
        Can("can", FillType.Fuel, new Vector3(0, 0.4f, 1.5f), tank);
        tank.SetActive(true);

        Look(pl, tank.transform.position);
        Assert.Equal("[Interact] open", pl.prompt);
        Press(Controls.Interact);
        Assert.True(ft.isOpen);
        Assert.Equal("[Interact] close", pl.prompt);
        Press(Controls.Interact);
        Assert.True(ft.isClosed);
        // Moving the player to z -1 puts the tank, at z 1.5, out of reach, so the press no longer
        // toggles it.
        pl.transform.position = Vector3.back;
        Look(pl, tank.transform.position);
        Press(Controls.Interact);
        Assert.False(ft.isOpen);
    }

    [Fact]
    public void FillableOpensItsCapAndTheFunnelWhenAsked()
    {
        MakePlayer();
        var fl = Inlet(FillType.Fuel, CapMode.Batch, Vector3.zero);
        var funnel = Make("funnel", default, fl.transform);
        Make("pivot", default, funnel.transform);
        // One frame lets the inlet take its funnel and the funnel's pivot before Open is called.
        Frames(1);
        var lid = fl.cap_obj.gameObject;
        // Open(false) removes the lid without showing the funnel. Open(true) also shows the
        // funnel, and End restores the lid and hides the funnel.
        fl.Open(false);
        Assert.False(lid.activeInHierarchy || funnel.activeInHierarchy);
        fl.Open(true);
        Assert.True(funnel.activeInHierarchy);
        fl.End();
        Assert.True(lid.activeInHierarchy && !funnel.activeInHierarchy);
    }

    [Fact]
    public void NozzleSnapsOnAnOpenInletTheStationFills()
    {
        var pl = MakePlayer();
        Make("lods").AddComponent<CellLODManager>();
        var station = Make("station", new Vector3(0, 0, 3));
        var lod = station.AddComponent<CellLOD>();
        lod.hideGameObject = true;
        station.AddComponent<GasStation>();
        var hook = Make("hook", new Vector3(0, 0.7f, 2), station.transform).AddComponent<BoxCollider>();
        hook.size = V * 0.05f;
        var go = Box("pistol", V * 0.2f, default, parent: station.transform).gameObject;
        var source = go.AddComponent<AudioSource>();
        go.AddComponent<BoxCollider>();
        go.AddComponent<Rigidbody>();
        var pistol = go.AddComponent<FuelPistol>();
        Set(pistol, "checkPivot", go.transform);
        Set(pistol, "endPivot", go.transform);
        Set(pistol, "homeCheck", hook);
        var fl = Inlet(FillType.Fuel, CapMode.Separately, new Vector3(0.25f, 0.7f, 1.2f));
        // The inlet is closed and holds 3.9 litres, so the pistol has to wait for it to open.
        fl.Close(true);
        new Fillable.CarSaveData(fl).SetLitres(3.9f);
        Frames(1);

        // Holding the button for two frames takes the pistol, which then sits at the camera focus
        // 1.2 ahead.
        Input.SetKey(Controls.MouseHit, true);
        Frames(2);
        Near(pl.GetCameraFocusPosition(1.2f), go.transform.position);
        Assert.False(pistol.attached);
        // Opening the inlet lets the pistol snap on at the next frame and hide the lid.
        fl.Close(false);
        Frames(1);
        Assert.True(pistol.attached && ReferenceEquals(pistol.currFill, fl) && !fl.cap_obj.enabled);
        Engine.Frames(0.4f);
        // After 0.4 seconds the inlet refuses more fuel, the fourth sound plays at 0.7 volume, and
        // 0.09 is counted as collected.
        Assert.True(!fl.Request() && source.shots[3].volume == 0.7f);
        Assert.Equal(0.09f, Sing<GlobalLoader>.get.collectedFuel, 4);
        Input.SetKey(Controls.MouseHit, false);
        // Closing the inlet releases the pistol and brings the lid back.
        fl.Close(true);
        Frames(1);
        Assert.False(pistol.attached);
        Assert.True(fl.cap_obj.enabled);

        // Hiding and reshowing the station's LOD returns the pistol to its hook, where it reports
        // attached again.
        lod.Show(false);
        lod.Show(true);
        Assert.True(pistol.attached);
        Near(hook.transform.position, go.transform.position);
    }

    [Fact]
    public void CanisterLitresSurviveASaveAndALoad()
    {
        MakePlayer();
        Can("saved", FillType.Oil, default).litres = 1.5f;
        // Quit writes the save, and the maxLitres field is expected to be left out of it.
        Engine.Quit();
        string file = Path.Combine(Application.persistentDataPath, "save.json");
        Assert.DoesNotContain("maxLitres", File.ReadAllText(file));
        Engine.Clear();
        MakePlayer();
        // Uses the same name as the saved canister, and after one frame its litres are expected to
        // be loaded back.
        var can = Can("saved", FillType.Oil, default);
        Frames(1);
        // Deleted before asserting, so a failed assertion still leaves no save file behind.
        File.Delete(file);
        Assert.Equal(1.5f, can.litres);
    }

    [Fact]
    public void CellLODShowsByCellAndStopsWhileTransported()
    {
        var pl = MakePlayer();
        Make("lods").AddComponent<CellLODManager>();
        // far hides its whole object, plain uses the defaults, and the cup's LOD hides only its
        // Box component.
        var far = Make("far").AddComponent<CellLOD>();
        far.hideGameObject = true;
        var plain = Make("plain").AddComponent<CellLOD>();
        var cup = Box("cup", V * 0.2f, new Vector3(0, 0.7f, 1.5f));
        var go = cup.gameObject;
        go.SetActive(false);
        go.AddComponent<BoxCollider>();
        go.AddComponent<Item>();
        var lod = go.AddComponent<CellLOD>();
        lod.hideComponents = new Component[] { cup };
        go.SetActive(true);
        // More than a second of engine time passes before the cup is taken.
        Engine.Frames(1.1f);
        Press(Controls.Interact);
        // While the cup is carried, a move 100 away hides far and leaves plain unshown, but the
        // cup stays enabled.
        pl.transform.position = Vector3.right * 100;
        Frames(1);
        Assert.False(far.gameObject.activeInHierarchy || plain.showed);
        Assert.True(cup.enabled);

        // The cup is dropped 100 from the origin, so when the player returns, far is shown and the
        // cup is hidden.
        Press(Controls.Interact);
        Engine.Frames(1.1f);
        pl.transform.position = default;
        Frames(1);
        Assert.True(far.gameObject.activeInHierarchy);
        Assert.False(cup.enabled);
        // Once locked, the cup stays hidden even when the player walks back to it.
        lod.Lock(true);
        pl.transform.position = Vector3.right * 100;
        Frames(1);
        Assert.False(cup.enabled);
    }
}
