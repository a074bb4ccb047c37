// Stand-in for UnityEngine.LayerMask (engine): layer bit mask plus the layer-name table (Unity's built-in names, others registered on first use).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private static readonly string[] s_Names = CreateNames();

        private int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        private static string[] CreateNames()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            lock (s_Names)
            {
                for (int i = 0; i < 32; i++)
                {
                    if (s_Names[i] == layerName)
                    {
                        return i;
                    }
                }
                // Here an unknown name takes the first free layer from 8 up, while Unity returns
                // -1.
                for (int i = 8; i < 32; i++)
                {
                    if (s_Names[i] == null)
                    {
                        s_Names[i] = layerName;
                        return i;
                    }
                }
            }
            return -1;
        }

    }
}
