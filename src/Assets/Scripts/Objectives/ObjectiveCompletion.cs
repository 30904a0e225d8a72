/*
 * Base for components that react when their objective completes: BaseObjective.OnComplete calls
 * OnComplete on each one on its GameObject. The serialization callbacks and text loca ID are empty
 * hooks for subclasses.
 */
using TerraScape.Audio;
using TerraScape.Gameplay;
using MyBox;
using UnityEngine;
using UnityEngine.Serialization;

namespace TerraScape.Objectives
{
    public abstract class ObjectiveCompletion : MonoBehaviour, ISerializationCallbackReceiver
    {
        /// <summary>
        /// Hidden flag that decides whether displayType appears in the inspector.
        /// </summary>
        [SerializeField, HideInInspector] protected bool configurableDisplayType;
        [SerializeField, ConditionalField("configurableDisplayType")] 
        protected CompletionDisplayType displayType;
        public string TextLocaID => GetTextLocaID();
        public CompletionDisplayType DisplayType => displayType;

        public virtual void OnAfterDeserialize()
        {
            
        }

        public virtual void OnBeforeSerialize()
        {

        }

        protected virtual string GetTextLocaID()
        {
            return string.Empty;
        }

        public abstract void OnComplete();
    }
}
