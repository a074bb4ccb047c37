/*
 * Serializable struct pairing two public strings, a name and a guid, so Unity can save both.
 */
using System;
using UnityEngine;

namespace ELRENOR
{
    [System.Serializable]
    public struct AssetReferenceByName
    {
        public string name;
        public string guid;
    }
}
