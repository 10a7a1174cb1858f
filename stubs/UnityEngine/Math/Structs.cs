// Stand-in for the Unity engine (plain structs: LayerMask, RaycastHit, NavMeshHit, Touch, BoneWeight, CombineInstance, Resolution): written from the project's callers.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>
        /// This stub takes layer names from this fixed table, whereas Unity reads them from the
        /// project's Tags and Layers settings.
        /// </summary>
        static readonly string[] s_Names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "player", "fallen", "giant", "nightmare", "dummy", "ground", "wall", "trigger",
            "breakable", "debris", "dead", "picker", "projectile", "player_shadows", "", "",
            "", "", "", "", "", "", "", ""
        };

        int m_Mask;

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? s_Names[layer] : ""; }
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            return Array.IndexOf(s_Names, layerName);
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public struct BoneWeight
    {
        public int boneIndex0 { get; set; }
        public int boneIndex1 { get; set; }
        public int boneIndex2 { get; set; }
        public int boneIndex3 { get; set; }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }
}
