using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.TickSystem
{
    /// <summary>
    /// Calls registered callbacks at the rate of their TickType, driven by the frame loop.
    /// </summary>
    public class TimeTickSystem : MonoBehaviour
    {
        [SerializeField] private List<CustomTick> customTicks = new List<CustomTick>
        {
            new CustomTick(TickType.Update, 0f),
            new CustomTick(TickType.ApplicationUpdate, 60f),
            new CustomTick(TickType.RayTracingUpdate, 20f),
            new CustomTick(TickType.Type1, 10f),
            new CustomTick(TickType.under_one_sec, 4f),
            new CustomTick(TickType.Seconds, 1f),
        };

        private static TimeTickSystem instance;

        public static TimeTickSystem Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<TimeTickSystem>();
                }
                if (instance == null)
                {
                    GameObject tickSystemObject = new GameObject(nameof(TimeTickSystem));
                    instance = tickSystemObject.AddComponent<TimeTickSystem>();
                }
                return instance;
            }
        }

        private void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(this);
                return;
            }
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        private void Update()
        {
            float deltaTime = Time.deltaTime;
            for (int i = 0; i < customTicks.Count; i++)
            {
                customTicks[i].Advance(deltaTime);
            }
        }

        public CustomTick GetCustomTickByType(TickType tickType)
        {
            for (int i = 0; i < customTicks.Count; i++)
            {
                if (customTicks[i].TickType == tickType)
                {
                    return customTicks[i];
                }
            }

            CustomTick customTick = new CustomTick(tickType, 0f);
            customTicks.Add(customTick);
            return customTick;
        }

        public void Add(TickType tickType, Action callback)
        {
            GetCustomTickByType(tickType).onTick += callback;
        }

        public void Remove(TickType tickType, Action callback)
        {
            GetCustomTickByType(tickType).onTick -= callback;
        }
    }
}
