/*
 * Builds a car in code and drives it with simulated frames and Interact input to check several
 * things: how the ignition key cranks, starts and stops the engine; how battery wear and tank
 * litres decide a start; how the dashboard needles follow speed, fuel, oil, temperature and the
 * day; and how a player passes through a car salon. The tests judge results by the AudioSource's
 * current clip and recorded shots, the player's prompt and the transforms.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CarTests : Scene
{
    // The car: body, fuel and oil inlets (fuel litres of 4, oil 1), the key.
    static ScrCarController Car(float fuel, out CarStarter key)
    {
        // The car is kept inactive while the rigidbody, inlets and key are added and their fields
        // set, and is activated only at the end, so that no component wakes before its references
        // and clips are filled.
        var go = Make("car", new Vector3(0, 0, 2));
        go.SetActive(false);
        go.AddComponent<Rigidbody>();
        var car = go.AddComponent<ScrCarController>();
        foreach (var t in new[] { FillType.Fuel, FillType.Oil })
        {
            var fl = Make("inlet", default, go.transform).AddComponent<Fillable>();
            fl.filltyp = t;
            new Fillable.CarSaveData(fl).SetLitres(t == FillType.Fuel ? fuel : 1);
        }
        var k = Make("key", new Vector3(0, 0.7f, 1.5f), go.transform);
        k.AddComponent<BoxCollider>().size = Vector3.one * 0.1f;
        k.AddComponent<AudioSource>();
        k.transform.localRotation = Quaternion.Euler(0, 0, 90);
        key = k.AddComponent<CarStarter>();
        (key.withrotation, key.rot) = (true, new Vector3(30, 0, 0));
        key.FlushProcess = new AudioClip { length = 0.1f };
        (key.succcesFlush, key.endFlush) = (new AudioClip(), new AudioClip());
        go.SetActive(true);
        return car;
    }

    static TechnicItem Battery(Transform car, float wear)
    {
        var go = Make("battery", default, car);
        go.AddComponent<CarBattery>();
        var tc = go.AddComponent<TechnicItem>();
        tc.weartear = wear;
        return tc;
    }

    /// <summary>
    /// Sets Interact down or up and runs frames for the given seconds. The key stays in that state
    /// afterwards, which is why the tests release it with a short Hold(false, 0.02f).
    /// </summary>
    static void Hold(bool down, float seconds)
    {
        Input.SetKey(Controls.Interact, down);
        Engine.Frames(seconds);
    }

    [Fact]
    public void HeldKeyCranksForItsTimeThenStartsAndInteractStops()
    {
        var pl = MakePlayer();
        var car = Car(2, out var key);
        Battery(car.transform, 0.6f);
        var source = key.GetComponent<AudioSource>();
        Look(pl, key.transform.position);
        Hold(true, 0.3f);
        Hold(false, 0.02f);
        Assert.True(source.clip == null && source.shots[^1] == (key.endFlush, 0.4f) && !car.isWorking);

        // The first 0.3 s hold ended without a start. This second hold is expected still to be
        // cranking at 0.44 s and to have started by 0.54 s, with the success clip shot at 0.45 and
        // the crank clip no longer playing.
        Hold(true, 0.44f);
        Assert.True(source.isPlaying && source.clip == key.FlushProcess && !car.isWorking);
        Engine.Frames(0.1f);
        Assert.True(car.isWorking && !source.isPlaying && source.shots[^1] == (key.succcesFlush, 0.45f));
        Assert.Equal("[Interact] stop the engine", pl.prompt);
        Hold(false, 0.02f);
        Press(Controls.Interact);
        Assert.True(!car.isWorking && source.shots[^1] == (key.endFlush, 0.4f));
        Assert.Equal("[Interact] start the engine", pl.prompt);
        Engine.Frames(0.3f);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(0, 0, 90), key.transform.localRotation), 1);
    }

    [Fact]
    public void NoBatteryAWeakOneOrAnEmptyTankNeverStarts()
    {
        var pl = MakePlayer();
        var error = new GameObject("error", typeof(Text), typeof(ErrorHandler)).GetComponent<Text>();
        var car = Car(0, out var key);
        var source = key.GetComponent<AudioSource>();
        Look(pl, key.transform.position);
        Press(Controls.Interact);
        Assert.Equal(Language.ReadSentence(8808, true), error.text);

        // A battery at wear 1, with the empty tank Car was given (0 litres), cranks for a full
        // second without starting. Later the tank holds 2 litres, but a battery at wear 0.19 still
        // only cranks.
        var battery = Battery(car.transform, 1);
        Hold(true, 1);
        Assert.True(source.isPlaying && !car.isWorking);
        Hold(false, 0.02f);
        // GetComponentInChildren finds the fuel inlet, the first one Car creates, so this fills
        // the tank and not the oil.
        new Fillable.CarSaveData(car.GetComponentInChildren<Fillable>()).SetLitres(2);
        battery.weartear = 0.19f;
        Hold(true, 1);
        Assert.True(source.isPlaying && !car.isWorking);
        Look(pl, Vector3.back);
        Assert.True(!source.isPlaying && source.shots[^1].clip == key.endFlush);
    }

    [Fact]
    public void BatteryChargeIsScaledByWearAndHeldInRange()
    {
        // The expected charges fit a battery that starts at its wear of 0.5 and a use scaled by
        // that wear: 0.5 − 0.4 × 0.5 = 0.3. Using 2 more would pass below 0 and charging 3 would
        // pass 0.5, and both are held at those ends.
        var bat = Battery(Make("car").transform, 0.5f).GetComponent<CarBattery>();
        Frames(1);
        bat.Use(0.4f);
        Assert.Equal(0.3f, bat.getCharge(), 4);
        bat.Use(2);
        Assert.Equal(0, bat.getCharge());
        bat.Charge(3);
        Assert.Equal(0.5f, bat.getCharge());
    }

    static void Z(float z, Transform t) =>
        Assert.True(Quaternion.Angle(t.localRotation, Quaternion.Euler(0, 0, z)) < 0.5f);

    [Fact]
    public void NeedlesMoveTowardTheRunningCarAndTheHandWithTheDay()
    {
        MakePlayer();
        Make("cycle").AddComponent<DayCycle>().dayLength = 72;
        var car = Car(2, out _);
        var dash = car.gameObject.AddComponent<CarDashboard>();
        Transform N() => Make("needle", default, car.transform).transform;
        Transform sp = dash.speedarrow = N(), fl = dash.fuelarrow = N(), oil = dash.oilarrow = N();
        Transform temp = dash.temparrow = N(), time = dash.timearrow = N();
        Engine.Frames(3.6f);
        foreach (var t in new[] { sp, fl, oil, temp }) Z(359, t);

        car.GetComponent<Rigidbody>().velocity = car.transform.forward * 25;
        car.PushEngine(true);
        Engine.Frames(0.5f);
        Z(309, sp);
        Z(309, fl);
        Z(334, oil);
        Engine.Frames(1.5f);
        Z(224, sp);
        Z(359 - 200 / 120f, temp);
        Z(-56, time);
    }

    class Other : ICarDriver
    {
        public Vector3 wDirection => default;
        public void EnterCar(CarSalon s, CarEntrance e) { }
        public void RejectCar(CarSalon s, CarEntrance e) => s.RejectSeat(this);
    }

    /// <summary>
    /// Builds one door of the salon at x, inactive until its joint, door and the door's rb field
    /// are set. The exit point lies at 2.5 x, and enterVector = left × x points toward the middle:
    /// x = −0.6 gives (0.6, 0, 0).
    /// </summary>
    static CarEntrance Entrance(CarSalon salon, float x)
    {
        var go = Make("entrance", new Vector3(x, 0.5f, 3), salon.transform);
        go.SetActive(false);
        go.AddComponent<HingeJoint>();
        var en = go.AddComponent<CarEntrance>();
        en.exitPoint = Make("exit", new Vector3(x * 2.5f, 0, 3)).transform;
        en.enterVector = Vector3.left * x;
        en.radius = 0.8f;
        en.door = go.AddComponent<DynamicDoor>();
        Set(en.door, "rb", go.AddComponent<Rigidbody>());
        go.SetActive(true);
        return en;
    }

    [Fact]
    public void PlayerWalksInThroughAnOpenDoorAcrossTheRowAndOut()
    {
        // The player starts at x = −1.5, left of the left door, and walks right. With the doors
        // shut it is expected to stay outside with its controller on.
        var pl = MakePlayer(new Vector3(-1.5f, 0, 3));
        var salon = Make("salon", new Vector3(0, 0, 3)).AddComponent<CarSalon>();
        salon.enterSeat = salon.transform;
        salon.inout = AnimationCurve.EaseInOut(0, 0, 0.2f, 1);
        salon.left = Entrance(salon, -0.6f);
        salon.right = Entrance(salon, 0.6f);
        Input.SetKey(Controls.Right, true);
        Engine.Frames(0.3f);
        Assert.True(pl.controller.enabled && !salon.saddled);

        salon.left.door.OnRaycast(0);
        Frames(1);
        Assert.True(!pl.controller.enabled && salon.saddled);
        Engine.Frames(1);
        Near(new Vector3(0.36f, 1.15f, 3), pl.transform.position);
        var other = new Other();
        Assert.False(salon.EnterSeat(other));

        // Through the right door the player is expected to leave across the row to that entrance's
        // exit point, at 2.5 × 0.6 = 1.5 on x.
        salon.right.door.OnRaycast(0);
        Frames(6);
        Assert.True(pl.controller.enabled && !salon.saddled);
        Near(new Vector3(1.5f, 1, 3), pl.transform.position);

        // Only now, with the player gone, is the seat free for the other driver. Its Move is
        // expected to return zero, and saddled stays false while it sits.
        Assert.True(salon.EnterSeat(other));
        Assert.Equal(Vector3.zero, salon.Move(other, salon.left.transform.position, Vector3.left));
        Assert.False(salon.saddled);
    }
}
