using UnityEngine;

/// <summary>
/// Fits the height of its RectTransform to its children, stacked.
/// </summary>
public class AutoResize : MonoBehaviour
{
    public void OnChildrenChanged()
    {
        RectTransform self = (RectTransform)transform;
        float height = 0f;
        foreach (RectTransform child in transform)
        {
            height += child.sizeDelta.y;
        }
        self.sizeDelta = new Vector2(self.sizeDelta.x, height);
    }
}
