/*
 * The base unit that an optimization group manages: a root GameObject plus virtual hooks for
 * gathering, optimizing, showing, cleaning up and reverting, all of them empty here. The
 * three-argument constructor stores its arguments and then calls the virtual GatherData. As a
 * result, a subclass override of GatherData runs before that subclass's own constructor body.
 */
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.Optimizations
{
    [System.Serializable]
    public class OptimizedObjectCluster
    {
        protected string optimizedType = string.Empty;
        public string GetOptimizedType => optimizedType;

        protected GameObject rootObject;
        public GameObject GetRootObject => rootObject;

        public bool IsOptimized { get; protected set; }
        public OptimizationGroupType OptimizationGroupType { get; set; }

        public bool IsEmpty { get; protected set; }
        protected GameOptimizer gameOptimizer;
        public OptimizedObjectCluster() { }
        public OptimizedObjectCluster(GameOptimizer gameOptimizer, GameObject rootObject, string optimizedType)
        {
            this.gameOptimizer = gameOptimizer;
            this.rootObject = rootObject;
            this.optimizedType = optimizedType;            
            GatherData();
        }
        public virtual void GatherData()
        {

        }
        /// <summary>
        /// Calls SetActive only when the requested state differs from the object's own activeSelf
        /// flag; the active state of its parents is not considered.
        /// </summary>
        public virtual void SetActiveState(bool state)
        {
            if ((rootObject.activeSelf && !state) || (!rootObject.activeSelf && state))
                rootObject.SetActive(state);
        }
        public virtual void Optimize()
        {

        }
        public virtual void ShowOptimized(bool showOptimized)
        {

        }
        public virtual void CleanUp()
        {

        }
        public virtual void Revert()
        {

        }
    }
}
