/*
 * Drives a dropdown, a countdown reminder dialog and an auto-resizing panel through the Scene
 * helpers, building each UI hierarchy by hand and stepping frames so deferred work can run.
 * Objects are built inactive and wired with Set before activation, so their components start with
 * every reference in place.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class DialogTests : Scene
{
    /// <summary>
    /// Shared pointer event passed to every click handler in this class; no handler here is given a
    /// position.
    /// </summary>
    static readonly PointerEventData click = new PointerEventData(null);

    /// <summary>
    /// The RectTransform is added at creation, so the sizeDelta cast holds. SetParent with false
    /// keeps the local size instead of recomputing it against the parent.
    /// </summary>
    static GameObject Rect(string name, Transform parent, Vector2 size)
    {
        var go = new GameObject(name, typeof(RectTransform));
        ((RectTransform)go.transform).sizeDelta = size;
        go.transform.SetParent(parent, false);
        return go;
    }

    [Fact]
    public void DropdownListIsClosedByItsBlocker()
    {
        var canvas = Make("canvas");
        canvas.AddComponent<Canvas>();
        var go = Rect("dropdown", canvas.transform, new Vector2(160, 30));
        go.SetActive(false);
        var template = Rect("template", go.transform, new Vector2(160, 150));
        template.SetActive(false);
        go.AddComponent<DropdownSettings>().blockerSize = new Vector2(400, 300);
        var dd = go.AddComponent<ExDropdown>();
        Set(dd, "m_Template", template.transform);
        // Activated only after the template and settings are set, so the dropdown starts with
        // them.
        go.SetActive(true);
        Frames(1);

        dd.Show();
        // Child 0 is the template, so the opened list is expected to be the next child.
        var list = go.transform.GetChild(1).gameObject;
        var blocker = Object.FindObjectOfType<Blocker>();
        Assert.True(list.activeInHierarchy);
        // The list is expected to be 50 high, not the template's 150.
        Assert.Equal(new Vector2(160, 50), ((RectTransform)list.transform).sizeDelta);
        Assert.Equal(new Vector2(400, 300), ((RectTransform)blocker.transform).sizeDelta);
        // The blocker must sort below the list, so clicks on the list reach the list and clicks
        // anywhere else hit the blocker.
        Assert.True(blocker.GetComponent<Canvas>().sortingOrder < list.GetComponent<Canvas>().sortingOrder);
        // The canvas is expected to hold the dropdown and the blocker.
        Assert.Equal(2, canvas.transform.childCount);
        blocker.OnPointerClick(click);
        // Destroy completes at the end of the frame, so Unity's null comparison turns true only
        // after a frame is stepped.
        Frames(1);
        Assert.True(list == null && blocker == null);

        // Hide, and destroying the dropdown itself, must each remove the blocker as well.
        dd.Show();
        dd.Hide();
        Frames(1);
        Assert.Null(Object.FindObjectOfType<Blocker>());

        dd.Show();
        Object.Destroy(go);
        Frames(1);
        Assert.Null(Object.FindObjectOfType<Blocker>());
    }

    [Fact]
    public void ReminderDialogCountsDownThenCloses()
    {
        var shots = MakePlayer().GetComponent<AudioSource>().shots;
        var go = Rect("dialog", null, new Vector2(300, 200));
        go.SetActive(false);
        var ok = Rect("ok", go.transform, new Vector2(80, 30)).AddComponent<label>();
        var okText = Rect("text", ok.transform, new Vector2(80, 30)).AddComponent<Text>();
        var txt = Rect("txt", go.transform, new Vector2(280, 20)).AddComponent<Text>();
        var dialog = go.AddComponent<ReminderDialog>();
        Set(dialog, "ok", ok);
        Set(dialog, "txt", txt);

        // Open is called while the dialog is still inactive, so the size and label must already be
        // set when it becomes active.
        dialog.Open("line\nline", 2);
        go.SetActive(true);
        // With two lines of text, the dialog height is expected to be 135 + 28 + 3 = 166 and the
        // text rect 31.
        Assert.Equal(135f + 28f + 3f, ((RectTransform)go.transform).sizeDelta.y);
        Assert.Equal(31f, txt.rectTransform.sizeDelta.y);
        Assert.Equal("OK(2)", okText.text);
        Frames(55);
        Assert.Equal("OK(1)", okText.text);
        // A click and Escape are both tried before the count ends. The dialog stays open, and
        // exactly one No shot is recorded for the two attempts.
        ok.OnPointerClick(click);
        Press(KeyCode.Escape);
        Assert.True(go.activeInHierarchy);
        Assert.Equal(new[] { (PhoneSounds.No, 0.2f) }, shots);

        // A second Open starts again; the first count, due to end now, is stopped.
        dialog.Open("line", 5);
        Frames(50);
        Assert.Equal("OK(5)", okText.text);
        // After 260 more frames the count reaches zero and the label drops its number. The click
        // then closes the dialog and plays OpenWindow as the second shot.
        Frames(260);
        Assert.Equal("OK", okText.text);
        ok.OnPointerClick(click);
        Assert.False(go.activeInHierarchy);
        Assert.Equal((PhoneSounds.OpenWindow, 0.2f), shots[1]);

        dialog.Open("line", 1);
        go.SetActive(true);
        Press(KeyCode.Escape);
        Assert.True(go.activeInHierarchy);
        // With a count of 1, Escape is refused until 55 frames pass and then closes the dialog.
        Frames(55);
        Press(KeyCode.Escape);
        Assert.False(go.activeInHierarchy);
    }

    [Fact]
    public void ResizableFitsItsAutoResizeToTheChildren()
    {
        // Height starts at zero, so the asserted 65 can only come from AutoResize summing the
        // children, 40 + 25.
        var go = Rect("content", null, new Vector2(200, 0));
        var fit = go.AddComponent<AutoResize>();
        go.AddComponent<Resizable>().instance = fit;
        Rect("a", go.transform, new Vector2(200, 40));
        var b = Rect("b", go.transform, new Vector2(200, 25));
        // No frame is stepped: the fit is expected as soon as a child is parented.
        Assert.Equal(new Vector2(200, 65), ((RectTransform)go.transform).sizeDelta);
        Object.Destroy(b);
        // Destroy is deferred, so the refit to 40 is checked one frame later.
        Frames(1);
        Assert.Equal(40f, ((RectTransform)go.transform).sizeDelta.y);
    }
}
