/*
 * Checks that a position lies in the grid's box around m_worldCenter, then snaps it onto the grid
 * in place.
 */
using UnityEngine;

namespace alrato
{
    public partial class WorldGraph
    {
        //! привязать позицию к ячейке сетки; false, если позиция вне сетки
        public bool CheckAndAdjustPosition(ref Vector3 pos)
        {
            Vector3 min = m_worldCenter - m_worldSize * 0.5f;
            Vector3 max = m_worldCenter + m_worldSize * 0.5f;
            // Each max bound is excluded, so a point exactly on it counts as outside.
            if (pos.x < min.x || pos.x >= max.x || pos.y < min.y || pos.y >= max.y || pos.z < min.z || pos.z >= max.z)
                return false;

            // Cell index plus the m_snapPosition offset, times m_nodeSize: with node size 2 and
            // offset 0.5, x 3.1 becomes (1 + 0.5) * 2 = 3.
            pos.x = (Mathf.Floor(pos.x / m_nodeSize) + m_snapPosition.x) * m_nodeSize;
            // Height uses m_snapPosition.y as its step, not m_nodeSize.
            pos.y = Mathf.Round(pos.y / m_snapPosition.y) * m_snapPosition.y;
            pos.z = (Mathf.Floor(pos.z / m_nodeSize) + m_snapPosition.z) * m_nodeSize;
            return true;
        }
    }
}
