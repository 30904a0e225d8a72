/*
 * Forwards select, deselect and submit events received on its own object to the Selectable
 * components found beneath it, letting one focused element drive nested controls. The child list
 * is searched once, on first use, and cached. Its own object is skipped when it comes first in
 * that list, so its own handlers are not called again. The component destroys itself when
 * deselected or disabled, so it lasts for one selection; Initialize returns the instance for call
 * chaining.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TerraScape.Gameplay;

namespace TerraScape.UI
{
    public class TempSelectionHelper : MonoBehaviour, ISelectHandler, IDeselectHandler, ISubmitHandler
    {
        UnityEngine.UI.Selectable[] selectables;
        private bool searched;
        private bool hasSelectables;

        /// <summary>
        /// When false, submit reaches only the first selectable in the list; when true, it reaches
        /// every one.
        /// </summary>
        private bool triggerAllNestedSubmitHandlers;

        public TempSelectionHelper Initialize(bool triggerAllNestedSubmitHandlers = false)
        {
            this.triggerAllNestedSubmitHandlers = triggerAllNestedSubmitHandlers;
            return this;
        }

        private void OnDisable()
        {
            // Removing the helper on disable means it never survives past the object being
            // switched off.
            Destroy(this);
        }

        public void OnSelect(BaseEventData eventData)
        {
            if(HasSelectables() == false)
            {
                return;
            }

            // Starts after this object when it is itself the first selectable, so its own select
            // handlers do not receive the event a second time.
            for(int i = GetStartIndex(); i < selectables.Length; i++)
            {
                if(selectables[i] == null)
                {
                    continue;
                }

                ISelectHandler[] selectHandlers = selectables[i].GetComponents<ISelectHandler>();
                
                foreach(var handler in selectHandlers)
                {
                    handler.OnSelect(eventData);
                }
            }
        }

        public void OnDeselect(BaseEventData eventData)
        {
            if(HasSelectables())
            {
                for(int i = GetStartIndex(); i < selectables.Length; i++)
                {
                    if(selectables[i] == null)
                    {
                        continue;
                    }

                    IDeselectHandler[] deselectHandlers = selectables[i].GetComponents<IDeselectHandler>();
                    
                    foreach(var handler in deselectHandlers)
                    {
                        handler.OnDeselect(eventData);
                    }
                }
            }

            // The helper removes itself after a deselect whether or not any children were found.
            Destroy(this);
        }

        public void OnSubmit(BaseEventData eventData)
        {
            if(HasSelectables() == false)
            {
                return;
            }

            int startIndex = GetStartIndex();

            // When this object is itself the first selectable, submit is not forwarded at all.
            if(startIndex > 0)
            {
                return;
            }

            if(!triggerAllNestedSubmitHandlers)
            {
                // Without the forward-all flag only the entry at index 0 receives the submit.
                if(selectables[startIndex] == null)
                {
                    return;
                }

                ISubmitHandler[] submitHandlers = selectables[startIndex].GetComponents<ISubmitHandler>();
                
                foreach(var handler in submitHandlers)
                {
                    handler.OnSubmit(eventData);
                }
                return;
            }

            for(int i = startIndex ; i < selectables.Length; i++)
            {
                if(selectables[i] == null)
                {
                    continue;
                }

                ISubmitHandler[] submitHandlers = selectables[i].GetComponents<ISubmitHandler>();
                
                foreach(var handler in submitHandlers)
                {
                    handler.OnSubmit(eventData);
                }
            }
        }

        private bool HasSelectables()
        {
            if(!searched)
            {
                selectables = GetComponentsInChildren<UnityEngine.UI.Selectable>();
                searched = true;

                // Returns false when nothing is found or the only selectable is the current
                // selection; because searched is already true and hasSelectables stays false,
                // later calls also return false without searching again.
                if(selectables == null || selectables.Length == 0 || ((selectables.Length == 1) && (selectables[0].gameObject == SelectionManager.Selection)))
                {
                    return false;
                }
                else
                {
                    hasSelectables = true;
                }
            }   

            return hasSelectables;
        } 

        private int GetStartIndex()
        {
            int skipIndexIfFirst = 0;

            // GetComponentsInChildren includes this object itself, which then appears first, so
            // index 0 is checked for it.
            if(selectables[0].gameObject == gameObject)
            {
                skipIndexIfFirst = 1;
            }

            return skipIndexIfFirst;
        }
    }
}
