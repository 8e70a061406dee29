// Stand-in for Unity's UnityEngine.LayerMask (engine not available here). The project's layer table
// (Unity's TagManager settings) is not here: Unity's built-in layers keep their numbers, and the layers
// the code names are given free user slots (8 and up) in this table.
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] s_Names = new string[32];

        static LayerMask()
        {
            s_Names[0] = "Default";
            s_Names[1] = "TransparentFX";
            s_Names[2] = "Ignore Raycast";
            s_Names[4] = "Water";
            s_Names[5] = "UI";
            s_Names[8] = "DirectionMarker";
            s_Names[9] = "ElectronicFencePlane";
        }

        private int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < s_Names.Length; i++)
            {
                if (s_Names[i] != null && s_Names[i] == layerName) return i;
            }
            return -1;
        }

        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? s_Names[layer] ?? "" : "";

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }
}
