/*
 * Inspector-driven timing check for MetaNodeManager lookups: ticking the test flag runs the chosen
 * test once on the next frame. The test repeats a bucket lookup plus a node search count times and
 * logs the elapsed time.
 */
using System.Diagnostics;
using UnityEngine;

namespace TerraScape.EntitySystem
{
    public class NodeSystemTester : MonoBehaviour
    {
        public enum NodeTest
        {
            FindNode,
            FindLinkedNode
        }

        [SerializeField] private int hashCode;
        [SerializeField] private int nodeID;
        [SerializeField] private NodeTest testType = NodeTest.FindLinkedNode;
        [SerializeField] private int count = 100;
        [SerializeField] private bool test = false;

        private void Update()
        {
            if(test)
            {
                switch (testType)
                {
                    case NodeTest.FindNode:
                        FindNodeTest();
                        break;
                    case NodeTest.FindLinkedNode:
                        FindLinkedNodeTest();
                        break;
                }
                // Reset so that the test runs once per tick of the flag instead of every frame.
                test = false;
            }
        }

        public void FindLinkedNodeTest()
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            for (int i = 0; i < count; i++)
            {
                // hashCode must name an existing bucket, since the lookup's result is not checked;
                // the timing includes this dictionary lookup on each pass.
                MetaNodeManager.TryGetCellNodeData(hashCode, out CellNodeData cellNode);
                cellNode.FindNodeLink(nodeID);
            }
            // The stopwatch is read without being stopped, and the reading covers the count
            // iterations.
            UnityEngine.Debug.Log($"Find Linked Node: {stopwatch.Elapsed} {stopwatch.ElapsedTicks} {stopwatch.ElapsedMilliseconds}");
        }

        public void FindNodeTest()
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            for(int i = 0; i < count; i++)
            {
                MetaNodeManager.TryGetCellNodeData(hashCode, out CellNodeData cellNode);
                cellNode.FindNode(nodeID);
            }
            UnityEngine.Debug.Log($"Find Node: {stopwatch.Elapsed} {stopwatch.ElapsedTicks} {stopwatch.ElapsedMilliseconds}");
        }
    }
}
