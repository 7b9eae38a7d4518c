using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The app's page of notifications: it lists the fines.
/// </summary>
public class PageNotify : MonoBehaviour
{
    public List<IbayFine> fines = new List<IbayFine>();

    public void AddFineNotify(IbayFine fine)
    {
        fines.Add(fine);
    }
}
