/*
 * Serializable store of completed hint IDs and the tutorial hint switch, saved as JSON through
 * CurrentSettings. Loading is lazy and happens once per instance, on Initialize or on the first ID
 * lookup. Add, SetHintState and Clear save straight away. JsonUtility writes only the public and
 * SerializeField fields, so the initialized flag is not stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TerraScape.Settings;

namespace TerraScape.HintSystem
{
    [Serializable]
    public class HintData
    {
        [Serializable]
        public class HintInstance
        {
            public string id = string.Empty;
            public bool state;

            public HintInstance(string id, bool state)
            {
                this.id = id;
                this.state = state;
            }
        }

        /// <summary>
        /// Entries the manager records for completed tutorial hints; Add does not check for
        /// duplicates, and lookups return the first match.
        /// </summary>
        [SerializeField] List<HintInstance> hintInstances = new List<HintInstance>();
        [SerializeField] private bool showTutorialHints = true;

        private bool initialized;

        public void Add(HintInstance hintInstance)
        {
            hintInstances.Add(hintInstance);
            Save();
        }

        public HintInstance GetHintInstanceByID(string id)
        {
            Initialize();

            for (int i = 0; i < hintInstances.Count; i++)
            {
                if (hintInstances[i].id == id)
                {
                    return hintInstances[i];
                }
            }

            return null;
        }

        public bool HasHintInstance(string id)
        {
            Initialize();

            for (int i = 0; i < hintInstances.Count; i++)
            {
                if (hintInstances[i].id == id)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Does not save; the change persists only with a later Add, SetHintState, Clear or Save.
        /// </summary>
        public void Remove(HintInstance hintInstance)
        {
            hintInstances.Remove(hintInstance);
        }

        public void SetHintState(HintType hintType, bool state)
        {
            if (hintType == HintType.Tutorial) { showTutorialHints = state; }

            Save();
        }

        public bool GetHintState(HintType hintType)
        {
            // Any type other than Tutorial reports false, so the manager never creates such hints.
            return hintType == HintType.Tutorial ? showTutorialHints : false;
        }

        public void Clear()
        {
            hintInstances.Clear();
            Save();
        }

        public void Initialize() //Note: Needed because reset without going out of playmode - else build in custom hit stays hidden
        {
            if (!initialized)
            {
                // Without a saved key, the defaults stay: no completed hints, and tutorial hints
                // shown.
                if (CurrentSettings.HasKey(CurrentSettings.playerPrefString_hints))
                {
                    HintData loadedData = JsonUtility.FromJson<HintData>(CurrentSettings.ReadHintData());
                    CopyData(loadedData);
                }

                initialized = true;
            }
        }

        private void CopyData(HintData loadedData)
        {
            showTutorialHints = loadedData.showTutorialHints;
            // Takes over the loaded list itself rather than copying its entries.
            hintInstances = loadedData.hintInstances;
        }

        public void Save()
        {
            // Serializes this whole object, so the saved JSON holds both the list and the tutorial
            // switch.
            CurrentSettings.SetCurrentHintData(JsonUtility.ToJson(this));
        }
    }
}
