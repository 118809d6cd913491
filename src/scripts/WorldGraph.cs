/*
 * A custom navigation graph for the A* Pathfinding Project that stores individually added nodes in
 * a flat array of square areas covering a fixed rectangle of the world, so a lookup only searches
 * the area a position falls in. AddNode, RemoveNode and GetNode pass a position through
 * CheckAndAdjustPosition, continue only when it returns true, map it to an area index and delegate
 * to that area. GetNearestNodes and UpdateArea sample positions on a 0.25 grid to collect nearby
 * nodes. The static helpers keep connections symmetric, and serialisation writes a version
 * followed by a presence marker and data for each area.
 */
using UnityEngine;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

namespace alrato
{
    [JsonOptIn]
    public partial class WorldGraph : Pathfinding.NavGraph, Pathfinding.IUpdatableGraph
    {
        /// <summary>
        /// Set by the constructor, so it refers to the most recently created WorldGraph.
        /// </summary>
        private static WorldGraph s_sceneGraph = null;

        //! version
        public const int VERSION = 1;
        
        //! параметры сетки
        public Vector3 m_worldCenter = Vector3.zero; //!< Центр сетки в мировых координатах
        public Vector3 m_worldSize = new Vector3(1000, 20, 1000); //!< Размер сетки в мировых координатах

        /// <summary>
        /// Side length of one area in world units; the area index divides world offsets by it.
        /// </summary>
        public int m_nodesAreaSize = 25; //!< Количетсво ячеек ноускости сцены (25x25)

        public float m_maxClimb = 0.4f; //!< Макс. высота шага при подъёме
        public float m_maxSlope = 65.0f; //!< Максимально значение уклона поверхности, при котором объект считается доступным для прохода

        public float m_maxEqualNodeDistance = 0.3f; //!< Расстояния при создании узлов, при котором узлы считаются одинаковыми

        public float m_minYNodeDistance = 1.5f; //!< Минимальное расстояние между соседними узлами по Y координате

        public float m_nodeSize = 0.5f; //!< Размер ячейки сетки
        public Vector3 m_snapPosition = new Vector3(0.5f, 0.1f, 0.5f); //!< Коэффициенты для определения ячейки относительно центра сцены

        /// <summary>
        /// Fixed at 1600 areas, which matches a 1000-unit world with 25-unit areas (40 per side);
        /// any other size settings must keep the computed index below 1600.
        /// </summary>
        public WorldGraphNodeArea[] m_pNodesAreas = new WorldGraphNodeArea[40 * 40]; //!< множество областей, на которые разбита сетка навигации

        public static WorldGraph instance { get { return s_sceneGraph; } }
        public Vector3 worldCenter { get { return m_worldCenter; } }
        public Vector3 worldSize { get { return m_worldSize; } }

        public int nodesAreaSize { get { return m_nodesAreaSize; } }

        public float maxClimb { get { return m_maxClimb; } }
        public float maxSlope { get { return m_maxSlope; } }

        public float maxEqualNodeDistance { get { return m_maxEqualNodeDistance; } }
        public float minYNodeDistance { get { return m_minYNodeDistance; } }

        public float nodeSize { get { return m_nodeSize; } }
        public Vector3 snapPosition { get { return m_snapPosition; } }

        //! конструктор
        public WorldGraph()
        {
            s_sceneGraph = this;
        }

        //! получить ссылки на узлы нэвмэша
        public override void GetNodes(Pathfinding.GraphNodeDelegateCancelable del)
        {
            // Empty areas are skipped; the delegate receives the nodes of every existing area.
            for (int i = 0; i < m_pNodesAreas.Length; ++i)
            {
                if (m_pNodesAreas[i] != null)
                    m_pNodesAreas[i].GetNodes(del);
            }
        }

        //! просканировать
        public override void ScanInternal(OnScanStatus statusCallback)
        {
            
        }

        //! очистить область
        public void Clear()
        {
            for (int i = 0; i < m_pNodesAreas.Length; ++i)
            {
                if (m_pNodesAreas[i] != null)
                {
                    m_pNodesAreas[i].Clear();
                    // Areas are dropped after clearing, so later additions create new ones.
                    m_pNodesAreas[i] = null;
                }
            }
        }

        //! разрешена ли асинхронное обновление графа
        public GraphUpdateThreading CanUpdateAsync(Pathfinding.GraphUpdateObject o)
        {
            // Graph updates always run on the Unity main thread.
            return GraphUpdateThreading.UnityThread;
        }

        //! вызывается перед обновлением графа
        public void UpdateAreaInit(Pathfinding.GraphUpdateObject guo) { }

        //! обновить каждый узел навигации, попавший в область, определяемую объектом obj
        public void UpdateArea(Pathfinding.GraphUpdateObject guo)
        {
            Bounds bounds = guo.bounds;
            // Samples per axis at 0.25 spacing, covering the bounds plus a margin; a bound 1 unit
            // wide gives round(1.25 / 0.25) + 1 = 6 samples, from min.x up to 1.25 beyond it.
            int xCount = (int)Mathf.Round((bounds.size.x + 0.25f) / 0.25f) + 1;
            int zCount = (int)Mathf.Round((bounds.size.z + 0.25f) / 0.25f) + 1;

            Vector3 pos;
            Vector3 minPos = bounds.min;
            // All samples lie in the horizontal plane through the centre of the bounds.
            minPos.y = bounds.center.y;

            HashSet<WorldGraphNode> pNodes = new HashSet<WorldGraphNode>();

            for (int x = 0; x < xCount; ++x)
            {
                for (int z = 0; z < zCount; ++z)
                {
                    pos = minPos + new Vector3(x * 0.25f, 0.0f, z * 0.25f);
                    // Each sample collects nodes within about 0.3 in x and z, and the set removes
                    // duplicates from overlapping samples.
                    HashSet<WorldGraphNode> pcNodes = GetNearestNodes(pos, 0.3f);
                    foreach (WorldGraphNode pNode in pcNodes)
                        pNodes.Add(pNode);
                }
            }

            // Nodes are gathered either way, but they are changed only when the update alters
            // walkability.
            if (!guo.modifyWalkability) return;
			
            foreach (WorldGraphNode pNode in pNodes)
            {
                // The update object is told about each node before the node's walkability changes.
                guo.WillUpdateNode(pNode);
                pNode.Walkable = guo.setWalkability;
            }
        }

        //! создать узел в мировых координатах pos
        public WorldGraphNode AddNode(Vector3 pos)
        {
            // Waits until path calculation is paused before the node set is modified.
            active.BlockUntilPathQueueBlocked();

            if (CheckAndAdjustPosition(ref pos))
            {
                int index = GetAreaIndexByPosition(pos);
                // Areas are created on first use.
                if (m_pNodesAreas[index] == null)
                    m_pNodesAreas[index] = new WorldGraphNodeArea();

                // When the area already reports a node at this position, that node is returned
                // instead of a duplicate being added.
                WorldGraphNode pNode = m_pNodesAreas[index].GetNode(pos, null);
                if (pNode == null)
                {
                    pNode = new WorldGraphNode(active);
                    pNode.Walkable = true;
                    pNode.position = new Pathfinding.Int3(pos);
                    m_pNodesAreas[index].AddNode(pNode);
                    return pNode;
                }

                return pNode;
            }

            return null;
        }

        //! удалить узел в мировых координатах pos, возвращает true, если узел был удалён
        public bool RemoveNode(Vector3 pos)
        {
            if (CheckAndAdjustPosition(ref pos))
            {
                int index = GetAreaIndexByPosition(pos);
                // An empty area is created even for removal, so the call always has an area to
                // ask.
                if (m_pNodesAreas[index] == null)
                    m_pNodesAreas[index] = new WorldGraphNodeArea();

                return m_pNodesAreas[index].RemoveNode(pos);
            }

            return false;
        }

        //! получить индекс области 
        private int GetAreaIndexByPosition(Vector3 pos)
        {
            // Row-major index: the row is the z offset from the world's minimum edge divided by
            // the area size, times the areas per row, plus the column computed the same way from
            // x; positions are nudged by 0.1 before truncation. E.g. with the defaults, pos
            // (0,0,30) gives row (int)530.1 / 25 = 21, column (int)500.1 / 25 = 20, index 21 * 40
            // + 20 = 860.
            return (int)(pos.z - m_worldCenter.z + m_worldSize.z * 0.5f + 0.1f) / m_nodesAreaSize * (int)(m_worldSize.x / m_nodesAreaSize) + 
                   (int)(pos.x - m_worldCenter.x + m_worldSize.x * 0.5f + 0.1f) / m_nodesAreaSize;
        }

        //! получить узел в точке pos
        public WorldGraphNode GetNode(Vector3 pos, WorldGraphNode excludedNode)
        {
            // Returns null when the position is rejected or its area does not exist yet.
            if (CheckAndAdjustPosition(ref pos))
            {
                int index = GetAreaIndexByPosition(pos);
                if (m_pNodesAreas[index] != null)
                    return m_pNodesAreas[index].GetNode(pos, excludedNode);
            }

            return null;
        }

        //! получить набор узлов, находящихся в области (pos - r, pos + r) x (pos - r, pos + r)
        public HashSet<WorldGraphNode> GetNearestNodes(Vector3 pos, float r)
        {
            HashSet<WorldGraphNode> set = new HashSet<WorldGraphNode>();

            WorldGraphNode pNode = null;

            // Samples per axis across a square of side 2r at 0.25 spacing; r = 0.3 gives
            // round(2.45) + 1 = 3 samples per axis, at offsets -0.3, -0.05 and 0.2.
            int nodeCount = (int)Mathf.Round(2.0f * r / 0.25f + 0.05f) + 1;
            Vector3 pos2 = pos;
            pos2.x -= r;
            pos2.z -= r;
            for (int x = 0; x < nodeCount; ++x)
            {
                for (int z = 0; z < nodeCount; ++z)
                {
                    pNode = GetNode(pos2 + new Vector3(x * 0.25f, 0.0f, z * 0.25f), null);
                    if (pNode != null) set.Add(pNode);
                }
            }

            return set;
        }

        //! визуализация
        public override void OnDrawGizmos(bool drawNodes)
        {
            if (!drawNodes) return;
        }

        //! сериализация
        public override void SerializeExtraInfo(Pathfinding.Serialization.GraphSerializationContext ctx)
        {
            // Layout: a version int, then for each area in index order either -1 for an empty area
            // or 0 followed by the area's own data; DeserializeExtraInfo reads it back in the same
            // order.
            ctx.writer.Write(VERSION);

            for (int i = 0; i < m_pNodesAreas.Length; ++i)
            {
                if (m_pNodesAreas[i] == null)
                    ctx.writer.Write(-1);
                else
                {
                    ctx.writer.Write(0);
                    m_pNodesAreas[i].SerializeExtraInfo(ctx);
                }
            }
        }

        //! десериализация
        public override void DeserializeExtraInfo(Pathfinding.Serialization.GraphSerializationContext ctx)
        {
            int version = ctx.reader.ReadInt32();

            for (int i = 0; i < m_pNodesAreas.Length; ++i)
            {
                int nullArea = ctx.reader.ReadInt32();
                if (nullArea == -1) continue;

                m_pNodesAreas[i] = new WorldGraphNodeArea();
                // Each area present in the stream is rebuilt and given the active AstarPath
                // instance.
                m_pNodesAreas[i].DeserializeExtraInfo(ctx, active);
            }
        }
		
		// Добавление связи между 2х узлов
		public static void AddConnection(Pathfinding.GraphNode n1, Pathfinding.GraphNode n2, uint cost)
		{
			// Adds the link in both directions with the same cost; on a WorldGraphNode an existing
			// link only has its cost replaced.
			n1.AddConnection(n2, cost);
			n2.AddConnection(n1, cost);
		}
		
		// Удаление связи между 2х узлов
		public static void RemoveConnection(Pathfinding.GraphNode n1, Pathfinding.GraphNode n2)
		{
			n1.RemoveConnection(n2);
			n2.RemoveConnection(n1);
		}
    }
}
