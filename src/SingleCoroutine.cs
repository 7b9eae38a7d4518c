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

	public bool started => (object)corut != null;

	public SingleCoroutine(MonoBehaviour beh)
	{
		this.beh = beh;
	}

	public void StartCoroutine(IEnumerator cor)
	{
		Reset();
		corut = beh.StartCoroutine(cor);
	}

	public void StartCoroutine(IEnumerator cor, System.Action resetAct)
	{
		Reset();
		corut = beh.StartCoroutine(cor);
		// The end action is stored after Reset, so it belongs only to the new coroutine.
		endact = resetAct;
	}

	/// <summary>
	/// Must be called from the coroutine on completion; otherwise started stays true and endact
	/// never runs.
	/// </summary>
	public void EndCoroutine()
	{
		corut = null;
		if (endact != null)
		{
			endact();
			endact = null;
		}
	}

	public void Reset()
	{
		if ((object)corut != null)
		{
			beh.StopCoroutine(corut);
		}
		EndCoroutine();
	}
}
