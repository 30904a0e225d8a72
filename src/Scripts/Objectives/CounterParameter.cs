/*
 * Base for serializable counter options, carrying an active flag and a creation check that
 * defaults to allowed.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace TerraScape.Objectives
{
    public abstract class CounterParameter
    {
        [SerializeField] private bool active;
        public bool Active { get => active; set => active = value; }

        public virtual bool CanCreate()
        {
            return true;
        }
    }
}
