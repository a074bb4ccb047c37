/*
 * Read-only text properties, plus a settable highlight GameObject and a seen marker keyed by
 * index.
 */
using UnityEngine;

public interface IMuseumObject
{
    string Description
    {
        get;
    }

    string DisplayName
    {
        get;
    }

    string DynastyName
    {
        get;
    }

    GameObject NewHighlight
    {
        get;
        set;
    }

    void MarkSeen(int index);
}
