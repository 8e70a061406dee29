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
    }
}
