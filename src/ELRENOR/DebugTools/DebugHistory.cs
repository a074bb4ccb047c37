/*
 * Editor-only hooks for adding and clearing debug history steps. Conditional("UNITY_EDITOR") makes
 * the compiler drop every call to them, including argument evaluation, wherever that symbol is
 * undefined.
 */
namespace ELRENOR.DebugTools {
    using System.Diagnostics;
    using UnityEngine;
    public class DebugHistory : ELRENORMono {
        [Conditional("UNITY_EDITOR")]
        internal static void AddEntry(IDebugHistoryStep entry)
        {
            
        }
        
        [Conditional("UNITY_EDITOR")]
        public static void Clear()
        {
            
        }
    }
    
}
