/*
 * Holds the prompt data for one object: fixed codes with a cursor, plus extra codes keyed by id
 * that appear only while their condition on the player holds. Player.Update calls GetPrompt every
 * frame with the hit distance. A PriceShower on the same object gets the final say on the text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The prompt of what the player looks at: the sentences of its codes, and of the conditioned
/// codes whose condition holds, while he is within distance.
/// </summary>
public class ItemHighlight : MonoBehaviour
{
    public bool outlined = true;

    public string[] tags;

    public CursorType cursor { get; private set; }

    private float distance = 2f;

    private ItemDescriptor.Code[] codes = new ItemDescriptor.Code[0];

    private List<Tuple<int, ItemDescriptor.Code[], Func<Player, bool>>> conditioned = new List<Tuple<int, ItemDescriptor.Code[], Func<Player, bool>>>();

    public void SetData(float distance, ItemDescriptor.Code[] codes, CursorType cursor, string[] tags)
    {
        this.distance = distance;
        this.tags = tags;
        UpdateData(codes, cursor);
    }

    public void UpdateData(ItemDescriptor.Code[] codes, CursorType cursor)
    {
        // Copied, so if the caller changes its array later, the prompt does not change.
        this.codes = codes.ToArray();
        this.cursor = cursor;
    }

    public void AddConditionedData(int id, ItemDescriptor.Code[] codes, Func<Player, bool> condition)
    {
        // One entry per id: adding an existing id replaces its codes and condition and moves it to
        // the end.
        conditioned.RemoveAll(x => x.Item1 == id);
        conditioned.Add(Tuple.Create(id, codes, condition));
    }

    public string GetPrompt(float dist, Player pl)
    {
        // Beyond the distance, which is 2 unless SetData set it, there is no prompt at all: null,
        // not an empty string.
        if (dist > distance)
        {
            return null;
        }
        // Fixed codes come first, then conditioned ones in the order they were added. Every
        // condition is evaluated again on each call.
        var shown = codes.Concat(conditioned.Where(x => x.Item3(pl)).SelectMany(x => x.Item2));
        string prompt = string.Join("\n", shown.Select(x => x.text));
        PriceShower price = GetComponent<PriceShower>();
        return price == null ? prompt : price.Show(prompt, dist);
    }
}
