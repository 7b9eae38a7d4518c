using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Hides its components while the player is farther than distance and shows them again when he
/// comes near; what was already hidden stays hidden.
/// </summary>
public class LODItem : MonoBehaviour
{
    public Component[] beh;

    public float distance = 30f;

    private bool far;

    private Component[] hidden;

    private void Update()
    {
        bool now = Vector3.Distance(Sing<Player>.get.transform.position, transform.position) > distance;
        if (now == far)
        {
            return;
        }
        far = now;
        if (far)
        {
            hidden = beh.Where(x => (bool)Enabled(x).GetValue(x)).ToArray();
        }
        Utils.Modify(hidden, x => Enabled(x).SetValue(x, !far));
    }

    private static PropertyInfo Enabled(Component c)
    {
        return c.GetType().GetProperty("enabled");
    }
}
