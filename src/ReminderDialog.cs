/*
 * Shows a reminder text that cannot be closed until a countdown of wTime seconds has run out. Open
 * sizes the dialog to the text's preferred height, resets the timer and registers a per-second
 * callback with the loader. That callback writes the remaining seconds on the button label and
 * allows closing once the time has passed. The escape handler and the button both check allowClose
 * before the dialog closes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
public class ReminderDialog : PlayerDialog
{
	[SerializeField]
	private label ok;

	private Text labTxt;

	[SerializeField]
	private Text txt;

	private GlobalLoader loader;

	private RectTransform self;

	private Player pl;

	private float heightOffset = 135f;

	private float timer;

	private bool allowClose = true;

	private bool inited;

	private int currentSession;

	public override bool resetSize
	{
		get
		{
			return false;
		}
	}

	public override void OnClose()
	{
	}

	private void Awake()
	{
		// Open calls Awake as well, so this flag stops the escape handler and the button listener
		// from being registered twice.
		if (!inited)
		{
			inited = true;
			pl = Sing<Player>.get;
			loader = Sing<GlobalLoader>.get;
			loader.WantEscape(this, CloseDialog, () => base.gameObject.activeInHierarchy && allowClose);
			labTxt = ok.transform.GetChild(0).GetComponent<Text>();
			self = GetComponent<RectTransform>();
			ok.OnClick.AddListener(delegate
			{
				if (allowClose)
				{
					pl.PlaySound(PhoneSounds.OpenWindow, 0.2f);
					CloseDialog();
				}
				else
				{
					pl.PlaySound(PhoneSounds.No, 0.2f);
				}
			});
		}
	}

	public void Open(string text, int wTime)
	{
		Awake();
		txt.text = text;
		timer = 0f;
		allowClose = false;
		// Each Open increments the session number, so a callback left over from an earlier Open
		// sees a different number and returns true, the same value it returns when its countdown
		// is done.
		currentSession++;
		int localSess = currentSession;
		Vector2 sizeDelta = self.sizeDelta;
		sizeDelta.y = heightOffset + txt.preferredHeight + 3f;
		self.sizeDelta = sizeDelta;
		sizeDelta = txt.rectTransform.sizeDelta;
		sizeDelta.y = txt.preferredHeight + 3f;
		txt.rectTransform.sizeDelta = sizeDelta;
		labTxt.text = Language.ReadSentence(7205) + "(" + wTime + ")";
		loader.SecondUpdater(delegate(float dt)
		{
			if (currentSession != localSess)
			{
				return true;
			}
			timer += dt;
			// With wTime 5 and timer 2.4, RoundToInt gives 2 and the label shows (3).
			labTxt.text = Language.ReadSentence(7205) + "(" + (wTime - Mathf.RoundToInt(timer)) + ")";
			if (timer > wTime)
			{
				labTxt.text = Language.ReadSentence(7205);
				allowClose = true;
				return true;
			}
			return false;
		});
	}

	public override void LoadData(object data)
	{
	}
}
