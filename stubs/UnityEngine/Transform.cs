// Stand-in for the Unity engine, which is not rebuilt: Transform and RectTransform (no rotation maths)
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
        /// <summary>
        /// Stored on its own with a fixed default. In Unity, right is derived from the rotation.
        /// </summary>
        public Vector3 right { get; set; } = new Vector3(1, 0, 0);

        public Vector3 position
        {
            get => parentT == null ? localPosition : Add(parentT.position, Mul(parentT.lossyScale, localPosition));
            set => localPosition = parentT == null ? value : Div(Sub(value, parentT.position), parentT.lossyScale);
        }

        public Vector3 lossyScale => parentT == null ? localScale : Mul(parentT.lossyScale, localScale);

        public Transform parent => parentT;
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays) => EngineLoop.SetParent(this, p, worldPositionStays);

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Matches only a direct child's exact name. Unity's Find also follows slash-separated
        /// paths.
        /// </summary>
        public Transform Find(string n) => children.Find(c => c.go.objName == n);

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetAsFirstSibling() => MoveSibling(0);
        public void SetAsLastSibling() => MoveSibling(int.MaxValue);

        void MoveSibling(int index)
        {
            if (parentT == null) return;
            parentT.children.Remove(this);
            parentT.children.Insert(System.Math.Min(index, parentT.children.Count), this);
        }

        internal static Vector3 Add(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        internal static Vector3 Sub(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        internal static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        internal static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(D(a.x, b.x), D(a.y, b.y), D(a.z, b.z));
        static float D(float a, float b) => b == 0 ? 0 : a / b;
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }
}
