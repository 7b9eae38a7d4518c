using System.Collections;
using UnityEngine;

/// <summary>
/// Keeps at most one running coroutine per owner; starting a new one stops the previous one first.
/// </summary>
public class SingleCoroutine
{
	private Coroutine corut;

	private MonoBehaviour beh;

	private System.Action endact;

	private bool ended;

	public bool started => corut != null;

	public SingleCoroutine(MonoBehaviour beh)
	{
		this.beh = beh;
	}

	public void StartCoroutine(IEnumerator cor)
	{
		Reset();
		ended = false;
		Coroutine c = beh.StartCoroutine(cor);
		// A coroutine that ended before its first yield is not kept as running.
		if (!ended) corut = c;
	}

	public void StartCoroutine(IEnumerator cor, System.Action resetAct)
	{
		Reset();
		// The end action is stored after Reset, so it belongs only to the new coroutine, and before
		// the start, so a coroutine that ends before its first yield still runs it.
		endact = resetAct;
		ended = false;
		Coroutine c = beh.StartCoroutine(cor);
		if (!ended) corut = c;
	}

	/// <summary>
	/// Must be called from the coroutine on completion; otherwise started stays true and endact
	/// never runs.
	/// </summary>
	public void EndCoroutine()
	{
		corut = null;
		ended = true;
		if (endact != null)
		{
			endact();
			endact = null;
		}
	}

	public void Reset()
	{
		if (corut != null)
		{
			beh.StopCoroutine(corut);
		}
		EndCoroutine();
	}
}
