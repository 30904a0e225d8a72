using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TerraScape.WFC.Test.Hexagons.Map;
using UnityEngine;

namespace TerraScape.WFC.Test.Hexagons
{
    /// <summary>
    /// Wave function collapse over the slots of a square hex map: every slot ends with one module whose biome fits all its neighbors.
    /// </summary>
    public static class WFCFunctions
    {
        struct Removal
        {
            public int slot;
            public Module module;

            public Removal(int slot, Module module)
            {
                this.slot = slot;
                this.module = module;
            }
        }

        class Step
        {
            public int slot;
            public int position;
            public Module chosen;
            public List<Removal> removals = new List<Removal>();

            public Step(int slot, int position, Module chosen)
            {
                this.slot = slot;
                this.position = position;
                this.chosen = chosen;
            }
        }

        static ModuleInfos moduleInfos;
        static NeighborCountStyle neighborCountStyle;
        static bool log;
        static int maxBacktrackSteps;
        static int offsetX;
        static int offsetZ;
        static Dictionary<int, Biome> predefinedBiomes;
        static Action<Slot> onSlotCollapsed;
        static CancellationTokenSource cancellationTokenSource;

        static Slot[] slots;

        /// <param name="maxBacktrackSteps">How many collapsed slots are taken back when the slots contradict each other.</param>
        /// <param name="offsetX">Offset of the slots' x coordinates.</param>
        /// <param name="offsetZ">Offset of the slots' z coordinates.</param>
        /// <param name="predefinedBiomes">Biomes that are set on slots by index before the collapse.</param>
        /// <param name="onSlotCollapsed">Called for every slot that gets its module.</param>
        public static void Initialize(int cellCount, ModuleInfos moduleInfos, BiomeInfos biomeInfos, NeighborCountStyle neighborCountStyle, bool log,
            int maxBacktrackSteps, int offsetX, int offsetZ, Dictionary<int, Biome> predefinedBiomes, Action<Slot> onSlotCollapsed,
            CancellationTokenSource cancellationTokenSource)
        {
            WFCFunctions.moduleInfos = moduleInfos;
            WFCFunctions.neighborCountStyle = neighborCountStyle;
            WFCFunctions.log = log;
            WFCFunctions.maxBacktrackSteps = maxBacktrackSteps;
            WFCFunctions.offsetX = offsetX;
            WFCFunctions.offsetZ = offsetZ;
            WFCFunctions.predefinedBiomes = predefinedBiomes;
            WFCFunctions.onSlotCollapsed = onSlotCollapsed;
            WFCFunctions.cancellationTokenSource = cancellationTokenSource;
        }

        /// <summary>
        /// Resets all slots to every module.
        /// </summary>
        public static void InitializeDefaults(int cellCount)
        {
            slots = new Slot[cellCount * cellCount];

            for (int z = 0, i = 0; z < cellCount; z++)
            {
                for (int x = 0; x < cellCount; x++, i++)
                {
                    slots[i] = new Slot(i, x + offsetX, z + offsetZ, moduleInfos.modules);
                }
            }
        }

        /// <summary>
        /// Sets the slots whose biome is given before the collapse: the outer ring to water and the predefined biomes.
        /// </summary>
        public static Task CreatePredefinedSlotsAsync(bool makeOuterSlotsWater, Dictionary<int, Biome> predefined)
        {
            ThrowIfCancelled();

            Dictionary<int, Biome> biomes = new Dictionary<int, Biome>();
            if (makeOuterSlotsWater)
            {
                for (int i = 0; i < slots.Length; i++)
                {
                    if (WFCHelper.IsOuterSlot(i))
                        biomes[i] = Biome.Water;
                }
            }
            if (predefinedBiomes != null)
            {
                foreach (KeyValuePair<int, Biome> pair in predefinedBiomes)
                    biomes[pair.Key] = pair.Value;
            }
            if (predefined != null)
            {
                foreach (KeyValuePair<int, Biome> pair in predefined)
                    biomes[pair.Key] = pair.Value;
            }

            List<Removal> removals = new List<Removal>();
            foreach (KeyValuePair<int, Biome> pair in biomes)
            {
                List<Module> possibleModules = slots[pair.Key].GetPossibleModulesList();
                for (int m = possibleModules.Count - 1; m >= 0; m--)
                {
                    if (possibleModules[m].biome != pair.Value)
                        possibleModules.RemoveAt(m);
                }

                if (possibleModules.Count == 0 || !Propagate(pair.Key, removals))
                {
                    if (log)
                        Debug.LogWarningFormat("## WFC - predefined biome {0} contradicts slot {1}", pair.Value, pair.Key);
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Collapses the slots in the given order. Returns null if the slots contradict each other beyond repair.
        /// </summary>
        public static Task<Slot[]> CreateSlotsAsync(List<int> slotOrder)
        {
            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i].GetPossibleModulesList().Count == 0)
                    return Task.FromResult<Slot[]>(null);
            }

            List<Step> history = new List<Step>();
            int maxFailures = slots.Length;
            int failures = 0;
            int position = 0;

            while (position < slotOrder.Count)
            {
                ThrowIfCancelled();

                int slotIndex = slotOrder[position];
                List<Module> possibleModules = slots[slotIndex].GetPossibleModulesList();

                if (possibleModules.Count <= 1)
                {
                    position++;
                    continue;
                }

                Module chosen = ChooseModule(possibleModules);
                Step step = new Step(slotIndex, position, chosen);

                for (int m = possibleModules.Count - 1; m >= 0; m--)
                {
                    if (possibleModules[m] != chosen)
                    {
                        step.removals.Add(new Removal(slotIndex, possibleModules[m]));
                        possibleModules.RemoveAt(m);
                    }
                }

                if (Propagate(slotIndex, step.removals))
                {
                    history.Add(step);
                    if (history.Count > maxBacktrackSteps)
                        history.RemoveAt(0);

                    onSlotCollapsed?.Invoke(slots[slotIndex]);
                    position++;
                    continue;
                }

                Undo(step.removals);

                // take the choice back, and the ones before it as long as the slots still contradict
                while (true)
                {
                    failures++;
                    if (failures > maxFailures)
                    {
                        if (log)
                            Debug.LogWarningFormat("## WFC - gave up after {0} contradictions", failures);
                        return Task.FromResult<Slot[]>(null);
                    }

                    List<Removal> removals = history.Count > 0 ? history[history.Count - 1].removals : new List<Removal>();
                    List<Module> modules = slots[slotIndex].GetPossibleModulesList();
                    modules.Remove(chosen);
                    removals.Add(new Removal(slotIndex, chosen));

                    if (modules.Count > 0 && Propagate(slotIndex, removals))
                        break;

                    if (history.Count == 0)
                    {
                        if (log)
                            Debug.LogWarningFormat("## WFC - contradiction at slot {0} without steps to take back", slotIndex);
                        return Task.FromResult<Slot[]>(null);
                    }

                    Step previous = history[history.Count - 1];
                    history.RemoveAt(history.Count - 1);
                    Undo(previous.removals);

                    if (log)
                        Debug.LogFormat("## WFC - took back slot {0}", previous.slot);

                    slotIndex = previous.slot;
                    chosen = previous.chosen;
                    position = previous.position;
                }
            }

            return Task.FromResult(slots);
        }

        static Module ChooseModule(List<Module> possibleModules)
        {
            float totalWeight = 0f;
            for (int i = 0; i < possibleModules.Count; i++)
                totalWeight += WFCHelper.GetWeight(possibleModules[i]);

            if (totalWeight <= 0f)
                return possibleModules[UnityEngine.Random.Range(0, possibleModules.Count)];

            float value = UnityEngine.Random.value * totalWeight;
            for (int i = 0; i < possibleModules.Count; i++)
            {
                value -= WFCHelper.GetWeight(possibleModules[i]);
                if (value <= 0f)
                    return possibleModules[i];
            }
            return possibleModules[possibleModules.Count - 1];
        }

        /// <summary>
        /// Removes from the neighbors of the slot, and on from theirs, every module that fits none of the remaining ones next to it.
        /// Returns false if a slot is left without modules.
        /// </summary>
        static bool Propagate(int startSlot, List<Removal> removals)
        {
            Queue<int> changedSlots = new Queue<int>();
            changedSlots.Enqueue(startSlot);

            while (changedSlots.Count > 0)
            {
                int slot = changedSlots.Dequeue();
                List<Module> slotModules = slots[slot].GetPossibleModulesList();
                int[] neighbors = WFCHelper.GetNeighbors(slot);

                for (int n = 0; n < neighbors.Length; n++)
                {
                    int neighbor = neighbors[n];
                    if (neighbor < 0 || neighborCountStyle != NeighborCountStyle.All)
                        continue;

                    List<Module> neighborModules = slots[neighbor].GetPossibleModulesList();
                    bool changed = false;

                    for (int m = neighborModules.Count - 1; m >= 0; m--)
                    {
                        if (!HasCompatibleModule(neighborModules[m], slotModules))
                        {
                            removals.Add(new Removal(neighbor, neighborModules[m]));
                            neighborModules.RemoveAt(m);
                            changed = true;
                        }
                    }

                    if (neighborModules.Count == 0)
                        return false;

                    if (changed)
                        changedSlots.Enqueue(neighbor);
                }
            }

            return true;
        }

        static bool HasCompatibleModule(Module module, List<Module> modules)
        {
            for (int i = 0; i < modules.Count; i++)
            {
                if (WFCHelper.AreCompatible(module, modules[i]))
                    return true;
            }
            return false;
        }

        static void Undo(List<Removal> removals)
        {
            for (int i = removals.Count - 1; i >= 0; i--)
                slots[removals[i].slot].GetPossibleModulesList().Add(removals[i].module);
            removals.Clear();
        }

        static void ThrowIfCancelled()
        {
            if (cancellationTokenSource != null)
                cancellationTokenSource.Token.ThrowIfCancellationRequested();
        }
    }
}
