using System;
using UnityEngine;

/// <summary>
/// The app's page of categories.
/// </summary>
public class PFCategories : MonoBehaviour
{
    [Serializable]
    public class Category
    {
    }
}
