using UnityEngine;
using Pathfinding;
using System;
using System.Collections.Generic;

namespace alrato
{
    //! Part of the world graph.
    public class WorldGraphNodeArea
    {
        //! Nodes.
        private List<WorldGraphNode> m_pNodes = new List<WorldGraphNode>();

        public WorldGraphNodeArea() {
        }
        
        //! Get a specific node.
        /*!
            \param pos The position of the node.
            \param excludedNode Excluded node.
            \return WorldGraphNode
        */
        public WorldGraphNode GetNode(Vector3 pos,WorldGraphNode excludedNode) 
        { 
			// May adjust pos in place. On false, no node is looked up.
			if(WorldGraph.instance.CheckAndAdjustPosition(ref pos)) {
                // Nodes with a similar position, x and z only
                List<WorldGraphNode> posEquals = new List<WorldGraphNode>();

			    Int3 i = (Int3)pos;
				i.y = 0;

                for(int j=0; j<m_pNodes.Count; ++j) {
                    // Ignore excluded node
                    if(excludedNode != null && m_pNodes[j] == excludedNode) {
                        continue;
                    }

					Int3 n = m_pNodes[j].position;
					n.y = 0;
                    
                    // Compares the squared horizontal distance in Int3 units, so
                    // maxEqualNodeDistance is a squared Int3 value.
                    if((i-n).sqrMagnitude < WorldGraph.instance.maxEqualNodeDistance) {
                        posEquals.Add(m_pNodes[j]);
                    }
				}

				if(posEquals.Count <= 0) {
                    return null;
                }

                // Get the closest one in height
                WorldGraphNode closest = null;
                float m;
                float distance = float.PositiveInfinity;

				for(int j=0; j<posEquals.Count; ++j) {
					float a = pos.y;
                    float b = ((Vector3)posEquals[j].position).y;
					// Absolute height difference. Only nodes within minYNodeDistance count, and
					// the smallest difference wins; ties keep the first.
					m = Mathf.Max(a,b) - Mathf.Min(a,b);
                    					
                    if(m <= WorldGraph.instance.minYNodeDistance) {
                        if(m < distance) {
                            closest = posEquals[j];
                            distance = m;
                        }
                    }
				}

                return closest;
            }
            
			return null;
        }

        //! Add a node to this part of the graph.
        /*!
            \param node The node to add.
            \return bool
        */
        public bool AddNode(WorldGraphNode node) { 
            // Duplicates are not checked; this always returns true.
            m_pNodes.Add(node);
            return true;
        }

        //! Get all the nodes on this part.
        /*!
            \param del Delegate used after getting the nodes.
        */
        public void GetNodes(GraphNodeDelegateCancelable del) { 
            if(m_pNodes == null || m_pNodes.Count < 1) {
                return;
            }

            for(int i=0; i<m_pNodes.Count; ++i) {
                // Iteration stops as soon as the delegate returns false.
                if(!del.Invoke(m_pNodes[i])) {
                    break;
                }
            }
        }
        
        //! Remove a node from a specified posiiton.
        /*!
            \param pos The position of the node.
            \return bool
        */
        public bool RemoveNode(Vector3 pos) { 
            // Ignore y
            WorldGraphNode node = GetNode(pos,null);
            if(node != null) {
                // Connections are cleared before the node leaves the list.
                node.ClearConnections(false);
                m_pNodes.Remove(node);
                return true;
            }

            return false;
        }

        //! Clear this part.
        public void Clear() { 
            m_pNodes.Clear();
        }

        //// Functions for Void ////

        public void SerializeExtraInfo (Pathfinding.Serialization.GraphSerializationContext ctx) {
		    // Writes the count first, then each node; DeserializeExtraInfo reads them back in the
		    // same order.
		    ctx.writer.Write(m_pNodes.Count);
            for (int i = 0; i < m_pNodes.Count; i++) {
                m_pNodes[i].SerializeNode(ctx);
            }
        }

        public void DeserializeExtraInfo (Pathfinding.Serialization.GraphSerializationContext ctx, AstarPath active) {
            int c = ctx.reader.ReadInt32();
            
            // Appends to any existing nodes rather than replacing them.
            if (c <= 0) {
                return;
            }

            for(int i=0; i<c; ++i) {
                WorldGraphNode node = new WorldGraphNode(active);
                // The node is in the list before its own data is read.
                m_pNodes.Add(node);

                node.DeserializeNode(ctx);
            }
        }
    }
}
