/*
 * Shows one message at a time on a Text component, tinted by its ErrorType, fading it in over 0.1
 * s, holding it for 2 s and fading it out over 0.1 s. A message that arrives while another is on
 * screen is dropped unless queued is true. In that case it waits in a first-in, first-out queue,
 * and shower starts the next entry itself once its fade-out ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class ErrorHandler:MonoBehaviour {
    static Dictionary<ErrorType,Color> ercol;
    Queue<Tuple<string,ErrorType>> queue=new Queue<Tuple<string,ErrorType>>();
    SingleCoroutine corut;
    Text texter;
    /// <summary>
    /// Maps each ErrorType to its text tint. Showing an ErrorType that has no entry here makes the
    /// dictionary indexer throw.
    /// </summary>
    static ErrorHandler() {
        ercol=new Dictionary<ErrorType,Color>();
        ercol.Add(ErrorType.Neutral,new Color(1f,1f,0.6f));
        ercol.Add(ErrorType.Positive,new Color(0.6f,1f,0.6f));
        ercol.Add(ErrorType.Negative,new Color(1f,0.6f,0.6f));
    }
    void Awake() {
        corut=new SingleCoroutine(this);
        texter=GetComponent<Text>();
    }
    IEnumerator shower() {
        Color col=texter.color;
        col.a=0f;
        texter.color=col;
        float timer;

        timer=0f;
        while (timer<0.1f) {
            timer+=Time.deltaTime;
            col.a=timer/0.1f;
            texter.color=col;
            yield return null;
        }
        col.a=1f;
        texter.color=col;

        yield return new WaitForSeconds(2f);

        timer=0f;
        while (timer<0.1f) {
            timer+=Time.deltaTime;
            col.a=1-timer/0.1f;
            texter.color=col;
            yield return null;
        }
        col.a=0f;
        texter.color=col;

        // The current run is ended on corut before the next queued message starts, so each message
        // gets its own full run.
        corut.EndCoroutine();
        Tuple<string,ErrorType> data;
        if (queue.Count>0&&(data=queue.Dequeue())!=null) {
            texter.text=data.Item1;
            texter.color=ercol[data.Item2];
            corut.StartCoroutine(shower());
        }
    }
    public void ShowError(int code,ErrorType ertype=ErrorType.Neutral,bool queued=false) {
        ShowError(Language.ReadSentence(code,true),ertype,queued);
    }
    public void ShowError(string text,ErrorType ertype,bool queued) {
        if (!corut.started){
            texter.text=text;
            texter.color=ercol[ertype];
            corut.StartCoroutine(shower());
        }
        else if (queued) queue.Enqueue(new Tuple<string,ErrorType>(text,ertype));
    }
}
