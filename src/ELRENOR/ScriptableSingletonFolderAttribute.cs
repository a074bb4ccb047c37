// Names the Resources folder that a ScriptableObjectSingleton / ScriptableSingleton asset is loaded from.
using System;

namespace ELRENOR
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class ScriptableSingletonFolderAttribute : Attribute
    {
        public readonly string folder;

        public ScriptableSingletonFolderAttribute(string folder)
        {
            this.folder = folder;
        }
    }
}
