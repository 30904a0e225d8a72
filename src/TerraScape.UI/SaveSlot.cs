using Mirror;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TerraScape.UI
{
    /// <summary>
    /// A save-file entry in a list that shows a label and passes its path to load and delete
    /// handlers when selected.
    /// </summary>
    public class SaveSlot : MonoBehaviour
    {
        public string path = "";
        [SerializeField] private TextMeshProUGUI textLabel;

        public Action<string> onLoad;
        public Action<string> onDelete;

        /// <summary>
        /// Handlers are added with +=, so calling this again on the same slot stacks callbacks and
        /// each selection fires all of them. When the label is null, the path is shown instead.
        /// </summary>
        public void Initialize(string path, string label = null, Action<string> onLoad = null, Action<string> onDelete = null, bool interactible = true)
        {
            this.onLoad += onLoad;
    
            this.onDelete += onDelete;
    
            this.path = path;
    
            SetLabel(label != null ? label : path);
        }

        public void SetLabel(string label)
        {
            textLabel.text = label;
        }

        /// <summary>
        /// Both select methods pass the stored path, and do nothing when no handler has been
        /// registered.
        /// </summary>
        public void SelectLoad()
        {
            onLoad?.Invoke(path);
        }

        public void SelectDelete()
        {
            onDelete?.Invoke(path);
        }
    }
}
