/*
 * A pathfinding node that keeps its neighbours and link costs in two parallel lists, one cost for
 * each neighbour at the same index. WorldGraph creates these nodes and links them with its
 * symmetric helpers. Open is the pathfinder's expansion step over those links, and the serialise
 * methods write the position, then the links as node identifiers with their costs.
 */
using UnityEngine;
using System.Collections.Generic;

namespace alrato
{
    public class WorldGraphNode : Pathfinding.GraphNode
    {
        protected int nodeInGraphIndex;

        /// <summary>
        /// Parallel to m_pConnectionsCost; every add and remove keeps the two lists the same
        /// length.
        /// </summary>
        protected List<Pathfinding.GraphNode> m_pConnections = new List<Pathfinding.GraphNode>();
        protected List<uint> m_pConnectionsCost = new List<uint>();

        public WorldGraphNode(AstarPath astar) : base(astar) { }

        public int connectionsCount { get { return m_pConnections.Count; } }

        //! получить ссылки на соседние узлы
        public override void GetConnections(Pathfinding.GraphNodeDelegate del)
        {
            for (int i = 0; i < m_pConnections.Count; ++i)
                del(m_pConnections[i]);
        }

        //! добавить информацию о соседнем узле
        public override void AddConnection(Pathfinding.GraphNode node, uint cost)
        {
            // A neighbour that is already linked keeps its single entry and only has its cost
            // replaced.
            for (int i = 0; i < m_pConnections.Count; ++i)
            {
                if (m_pConnections[i] == node)
                {
                    m_pConnectionsCost[i] = cost;
                    return;
                }
            }

            m_pConnections.Add(node);
            m_pConnectionsCost.Add(cost);
        }

        //! удалить информацию о соседнем узле
        public override void RemoveConnection(Pathfinding.GraphNode node)
        {
            // The index is taken before removal so that the matching cost entry can be removed; a
            // node that is not linked leaves both lists unchanged.
            int index = m_pConnections.IndexOf(node);
            m_pConnections.Remove(node);
            if (index >= 0) m_pConnectionsCost.RemoveAt(index);
        }

        //! очистить информацию о связях
        public override void ClearConnections(bool alsoReverse)
        {
            // Links are removed on the neighbours' side as well, whatever alsoReverse says, and
            // then both lists are emptied.
            for (int i = 0; i < m_pConnections.Count; i++)
                m_pConnections[i].RemoveConnection(this);

            m_pConnections.Clear();
            m_pConnectionsCost.Clear();
        }

        //! pathfinder функция
        public override void Open(Pathfinding.Path path, Pathfinding.PathNode pathNode, Pathfinding.PathHandler handler)
        {
            if (m_pConnections.Count == 0) return;

            for (int i = 0; i < m_pConnections.Count; ++i)
            {
				Pathfinding.GraphNode con = m_pConnections[i];
				
                // Neighbours that the path may not traverse are skipped.
                if (!path.CanTraverse(con)) continue;

                Pathfinding.PathNode pathCon = handler.GetPathNode(con);
                // A pathID different from the handler's means this search has not reached the
                // neighbour yet, so it is opened with this node as parent and pushed onto the open
                // list.
                if (pathCon.pathID != handler.PathID)
                {
                    pathCon.parent = pathNode;
                    pathCon.pathID = handler.PathID;
                    pathCon.cost = m_pConnectionsCost[i];

                    pathCon.H = path.CalculateHScore(con);
                    con.UpdateG(path, pathCon);

                    handler.PushNode(pathCon);
                }
                else
                {
                    uint cost = m_pConnectionsCost[i];
                    // If the neighbour was already reached, it is reparented through this node
                    // when that lowers its G. Otherwise, when the link is two-way, this node is
                    // reparented through the neighbour if that is cheaper for it.
                    if (pathNode.G + cost + path.GetTraversalCost(con) < pathCon.G)
                    {
                        pathCon.cost = cost;
                        pathCon.parent = pathNode;
                        con.UpdateRecursiveG(path, pathCon, handler);
                    }
                    else if (pathCon.G + cost + path.GetTraversalCost(this) < pathNode.G && con.ContainsConnection(this))
                    {
                        pathNode.parent = pathCon;
                        pathNode.cost = cost;
                        UpdateRecursiveG(path, pathNode, handler);
                    }

                }
            }
        }

        //! сериализация
        public override void SerializeNode(Pathfinding.Serialization.GraphSerializationContext ctx)
        {
            base.SerializeNode(ctx);

            // Position is written as three ints after the base data; DeserializeNode reads them
            // back in the same order.
            ctx.writer.Write(position.x);
            ctx.writer.Write(position.y);
            ctx.writer.Write(position.z);
        }

        //! десериализация
        public override void DeserializeNode(Pathfinding.Serialization.GraphSerializationContext ctx)
        {
            base.DeserializeNode(ctx);

            position = new Pathfinding.Int3(
                ctx.reader.ReadInt32(),
                ctx.reader.ReadInt32(),
                ctx.reader.ReadInt32());
        }

        //! сериализация
        public override void SerializeReferences(Pathfinding.Serialization.GraphSerializationContext ctx)
        {
            // -1 marks a node with no links; otherwise the count is followed by each neighbour's
            // identifier and its cost.
            if (m_pConnections.Count == 0)
                ctx.writer.Write(-1);
            else
            {
                ctx.writer.Write(m_pConnections.Count);
                for (int i = 0; i < m_pConnections.Count; ++i )
                {
                    ctx.writer.Write(ctx.GetNodeIdentifier(m_pConnections[i]));
                    ctx.writer.Write(m_pConnectionsCost[i]);
                }
            }
        }

        //! десериализация
        public override void DeserializeReferences(Pathfinding.Serialization.GraphSerializationContext ctx)
        {
            // The lists are replaced before reading, so a node marked with -1 ends up with no
            // links.
            m_pConnections = new List<Pathfinding.GraphNode>();
            m_pConnectionsCost = new List<uint>();

            int count = ctx.reader.ReadInt32();
            if (count == -1) return;
            for (int i = 0; i < count; ++i)
            {
                m_pConnections.Add(ctx.GetNodeFromIdentifier(ctx.reader.ReadInt32()));
                m_pConnectionsCost.Add(ctx.reader.ReadUInt32());
            }
        }
    }
}
