/*
 * Shows or hides an object on CellLODManager's command, either by setting the listed components'
 * enabled property through reflection or by deactivating the whole GameObject. The object
 * registers with the manager on enable and unregisters on disable and destroy, and Lock detaches
 * it from both. The transport tags toggle enabled, which drives those paths. notify marks enable
 * and disable events caused by its own SetActive, so they don't register or unregister again.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

using UnityEngine;

public class CellLOD : CommandReceiver
{
    public bool showed {get; private set;} = true;
    public int cellView = 2;
    public Component[] hideComponents;
    public event Action<bool> onShow = (bool a)=>{};
    [SerializeField]
    bool hdGmobj;
    PropertyInfo[] myProps = new PropertyInfo[0];
    /// <summary>
    /// Static cache shared by every instance, holding one enabled-property lookup per component
    /// type.
    /// </summary>
    static Dictionary<Type, PropertyInfo> cachedProps = new Dictionary<Type, PropertyInfo>();
    CellLODManager manager;
    public CellLODManager.Cell mycell;
    bool locked;
    bool notify = false;
    /// <summary>
    /// The setter also chooses act, so switching modes must go through the property to keep act in
    /// sync.
    /// </summary>
    public bool hideGameObject
    {
        get => hdGmobj;
        set
        {
            hdGmobj = value;
            act = defShow;
            if(hdGmobj) act = defShowGameObject;
        }
    }
    void Awake()
    {
        Initialize();
    }
    public void Initialize()
    {
        hideGameObject = hdGmobj;
        manager = Sing<CellLODManager>.get;
        if(hideComponents != null && hideComponents.Length > 0)
        {
            myProps = new PropertyInfo[hideComponents.Length];
            // y indexes myProps in parallel with hideComponents, which defShow relies on.
            Utils.Modify(hideComponents, (x, y)=>{
                var t = x.GetType();
                if(!cachedProps.ContainsKey(t))
                {
                    cachedProps.Add(t, t.GetProperty("enabled"));
                }
                myProps[y] = cachedProps[t];
            });
        } 
    }
    void OnEnable()
    {
        if(locked) return;
        // An enable caused by defShowGameObject consumes notify and leaves the registration as it
        // is; otherwise registration happens with a delay of 1.
        if(notify){
            notify = false;
        }
        else RegisterPos(1);
    }
    public override KeyCode[] kcodes => new KeyCode[0];
    public override string[] rTag => new string[]{"transport", "detransport"};

    public void RegisterPos()
    {
        manager.RegisterCellLOD(this, 0);
    }
    public void RegisterPos(float delay)
    {
        manager.RegisterCellLOD(this, delay);
    }
    public void Lock(bool state)
    {
        if(state != locked)
        {
           // Locking removes the object from the manager, and unlocking re-registers it with no
           // delay.
           if(state)manager.DestroyCellLOD(this);
           else RegisterPos();
        }
        locked = state;
    }
    void OnDisable()
    {
        if(locked) return;
        if(notify)
        {
            notify = false;
        }
        else if(manager != null)manager.DestroyCellLOD(this);
    }
    void OnDestroy()
    {
        if(locked) return;
        if(manager != null)manager.DestroyCellLODTotal(this);
    }
    public void Show(bool show)
    {
        // onShow and act fire only on an actual change, so repeated Show calls with the same value
        // do nothing.
        if(show != showed)
        {
            onShow(show);
            act(show);
        }
        showed = show;
    }
    Action<bool> act;
    void defShow(bool show)
    {
        for(int i = 0; i < myProps.Length; i++)
        {
            myProps[i].SetValue(hideComponents[i], show);
        }
    }
    void defShowGameObject(bool show)
    {
        // notify is set before SetActive so that the OnEnable or OnDisable it triggers consumes
        // the flag instead of registering again.
        notify = true;
        gameObject.SetActive(show);
    }
    public override void OnReceiveCommand(string tag, object source, object arg)
    {
        switch(tag)
        {
            case "transport":
            // Disabling the component runs OnDisable, which unregisters it; detransport re-enables
            // it, and it registers again through OnEnable.
            enabled = false;
            break;
            case "detransport":
            enabled = true;
            break;
        }
    }
    public override void OnReceiveCommand(KeyCode code, object source, object arg)
    {
    }
}
