using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class Extensions
{
    /// <summary>The elements of the ArrayList, cast to T, as a new List.</summary>
    public static List<T> ArrayToList<T>(this ArrayList list)
    {
        List<T> result = new List<T>(list.Count);
        foreach (object item in list)
            result.Add((T)item);
        return result;
    }

    /// <summary>The Definitions of the ArrayList as a new List.</summary>
    public static List<Definition> ArrayToList(this ArrayList list)
    {
        return list.ArrayToList<Definition>();
    }

    /// <summary>Every T on the object and its children, inactive ones included.</summary>
    public static T[] GetAllComponentsInChildren<T>(this GameObject go) where T : Component
    {
        List<T> result = new List<T>(go.GetComponents<T>());
        foreach (Transform child in go.transform)
            result.AddRange(child.gameObject.GetAllComponentsInChildren<T>());
        return result.ToArray();
    }
}
