/*
 * Ignition interaction: holding Interact on a stopped car plays a cranking loop for a computed
 * time and then starts the engine. Releasing or looking away aborts the crank, and raycasting a
 * running car stops it. One SingleCoroutine times the crank and another turns the key, and the
 * EngineOn/EngineOff subscription refreshes the highlight prompt code.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class CarStarter : Raycast, ScrCarController.CarSubscriber
{
    private ItemHighlight highlight;
    float flushtimer = 0f;
    float needlength = 0;
    public ScrCarController.CarEvents[] events => new ScrCarController.CarEvents[]{ScrCarController.CarEvents.EngineOff, ScrCarController.CarEvents.EngineOn};
    public void UpdateData(ScrCarController.CarEvents eventtype)
    {
		highlight.UpdateData(new ItemDescriptor.Code[]{new ItemDescriptor.Code(car.isWorking?8807:8806, "Interact")}, CursorType.Ignition);
    }
    ScrCarController car;
    void Awake()
    {
        startrot = transform.localRotation;
        corut = new SingleCoroutine(this);
        rotcorut = new SingleCoroutine(this);
        car = GetComponentInParent<ScrCarController>();
        // Removing before adding keeps this subscriber registered only once.
        car.carsubs.Remove(this);
        car.carsubs.Add(this);
    }
    public bool withrotation;
    Quaternion startrot;
    public Vector3 rot;
    float turnspeed = 0.2f;
    AudioSource source;
    public AudioClip succcesFlush, endFlush, FlushProcess;
    void Start()
    {
        source = GetComponent<AudioSource>();
        source.loop = true;
        highlight = gameObject.AddComponent<ItemHighlight>();
        highlight.SetData(2.2f, new ItemDescriptor.Code[]{new ItemDescriptor.Code(car.isWorking?8807:8806, "Interact")}, CursorType.Ignition, manualtags);
    }
    public override void OnRaycast(float dist)
    {
        flushtimer = 0f;
        // Without a battery a stopped car shows an error and does nothing else.
        if( car.getBattery == null && !car.isWorking)
        {
            Sing<ErrorHandler>.get.ShowError( 8808 );
            return;
        }
        source.clip = null;
        source.Stop();
        if( !car.isWorking)
        {
            if( car.getBattery.getCharge() < 0.2f || car.RelativeFuel < 0.001f)
            {
                // A weak battery or an empty tank makes the crank effectively endless, so it loops
                // until released.
                needlength = 100000;
            }
            else
            {
                // Charge 0.75 gives (0.25 / 0.125 = 2) + 2 = 4 clip lengths of cranking. Above a
                // longitudinal speed of 3 the factor is 0, so the engine starts on the next frame.
                needlength = (Mathf.RoundToInt( (1-car.getBattery.getCharge()) / 0.125f) + 2)*FlushProcess.length * (car.longitSpeed>3?0:1);
            }
            source.clip = FlushProcess;
            source.Play();
            // The key turns to rot * 2 while cranking, settles back to rot on success and returns
            // to zero on abort or shutdown.
            rotcorut.StartCoroutine(rotate(default(Vector3), rot * 2));
            corut.StartCoroutine(duringCast());
        }
        else
        {
            car.PushEngine(false);
            rotcorut.StartCoroutine(rotate(rot, default(Vector3)));
        }
    }
    SingleCoroutine corut, rotcorut;
    IEnumerator rotate(Vector3 strot, Vector3 targetrot)
    {
        if(!withrotation){yield break;}
        float timer = 0f;
        Quaternion strt = Quaternion.Euler( strot );
        Quaternion endrt = Quaternion.Euler( targetrot );
        // Starts the timer at the fraction of the turn already covered, so reversing mid-turn
        // continues from the current angle instead of jumping.
        timer = Quaternion.Angle( Quaternion.Inverse( startrot ) * transform.localRotation, strt ) / Quaternion.Angle(strt, endrt);
        timer *= turnspeed;
        while(timer < turnspeed)
        {
            timer += Time.deltaTime;
            float delta = timer / turnspeed;
            transform.localRotation = startrot * Quaternion.Lerp(strt, endrt, delta);
            yield return null;
        }
        rotcorut.EndCoroutine();
    }
    IEnumerator duringCast()
    {
        while(true)
        {
            if(!Input.GetKey(Controls.Interact))
            {
                Interrupt();
                corut.EndCoroutine();
                yield break;
            }
            flushtimer+=Time.deltaTime;
            // The engine starts only once the held time exceeds needlength.
            if(flushtimer > needlength)
            {
                source.Stop();
                source.clip = null;
                corut.EndCoroutine();
                rotcorut.StartCoroutine( rotate( rot * 2, rot));
                car.PushEngine(true);
                yield break;
            }
            yield return null;
        }
    }
    public void StarterSound(bool state)
    {
        if(state)
        {
            source.PlayOneShot(succcesFlush, 0.45f);
        }
        else
        source.PlayOneShot(endFlush, 0.4f);
    }
    void Interrupt()
    {
        flushtimer = 0f;
        source.clip = null;
        source.Stop();
        source.PlayOneShot(endFlush, 0.4f);
        rotcorut.StartCoroutine( rotate( rot * 2, default(Vector3)));
    }
    public override void EndRaycast(float dist)
    {
        // Looking away while cranking aborts the crank the same way releasing the key does.
        if(corut.started)
        {
            corut.Reset();
            Interrupt();
        }
    }
}
