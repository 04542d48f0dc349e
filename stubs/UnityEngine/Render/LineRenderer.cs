// Stand-in for Unity's UnityEngine.LineRenderer (line points and colours; nothing is drawn).
using System;

namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        /// <summary>
        /// Always two points here; Unity's LineRenderer has a settable positionCount.
        /// </summary>
        Vector3[] positions = new Vector3[2];

        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < positions.Length)
            {
                positions[index] = position;
            }
        }

        public Vector3 GetPosition(int index) => positions[index];
    }
}
