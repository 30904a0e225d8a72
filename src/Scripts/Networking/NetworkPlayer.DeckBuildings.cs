using System.Collections.Generic;
using Mirror;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.Networking
{
    public partial class NetworkPlayer : NetworkBehaviour
    {
        /// <summary>
        /// Draws weighted buildings until none fits the budget, carries the leftover to this deck's
        /// next draw and adds the picks to the player.
        /// </summary>
        [Client]
        public List<BuildingStack> DetermineRandomDeckBuildings(DeckType deckType, out bool isNewlyUnlockedDeck, out List<BuildingType> newlyUnlockedBuildingsInDeck)
        {
            // Set first so every early return leaves the out values false and empty.
            isNewlyUnlockedDeck = false;
            newlyUnlockedBuildingsInDeck = new List<BuildingType>();
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Configs.BuildingStack> TerraScape.Networking.NetworkPlayer::DetermineRandomDeckBuildings(TerraScape.Configs.DeckType,System.Boolean&,System.Collections.Generic.List`1<TerraScape.Configs.BuildingType>&)' called when client was not active");
                return default(List<BuildingStack>);
            }
            // the start deck, drawn at level 0, is no choice of the turn
            if (GetCurrentLevel() > 0)
            {
                SetChoseDeckOrExtraThisTurn(true);
            }

            List<BuildingStack> result = new List<BuildingStack>();
            Deck deck = Configurations._configs.decks.GetDeckByType(deckType);
            if (deck == null)
            {
                // An unknown deck draws nothing and leaves its carried budget as it was.
                return result;
            }

            isNewlyUnlockedDeck = newlyUnlockedDecks.Contains(deckType);

            // only the buildings that the deck level has unlocked can be drawn
            List<DeckBuilding> unlockedBuildings = deck.GetUnlockedMainDeckWeightedBuildings(GetCurrentDeckLevel(deckType), GameData.loadedData.gameSpeedPointsMultiplier);
            foreach (DeckBuilding unlocked in unlockedBuildings)
            {
                buildingDeterministics.TryAddWithCount((int)unlocked.buildingType, 0);
            }

            // the budget of the level plus what is left over from the last draw of this deck
            deckBudgetDeterministics.TryAddWithCount((int)deckType, 0);
            // Example: a level budget of 10 and 3 left over give 13.
            int remainingBudget = GameHelper.GetDeckBudgetForLevel(GetCurrentLevel(), GameData.loadedData.gameSpeedPointsMultiplier) + deckBudgetDeterministics.GetCount((int)deckType);

            // Ends because each pick costs at least 1 and must fit, so the budget never drops
            // below 0.
            while (true)
            {
                // a building can be drawn when it fits the budget and at least pickAfterCards other cards were drawn since it was picked last
                List<DeckBuilding> selectable = new List<DeckBuilding>();
                int weightSum = 0;
                foreach (DeckBuilding deckBuilding in unlockedBuildings)
                {
                    if (GetDeckBuildingCost(deckBuilding) <= remainingBudget && buildingDeterministics.GetCount((int)deckBuilding.buildingType) >= deckBuilding.pickAfterCards)
                    {
                        selectable.Add(deckBuilding);
                        weightSum += Mathf.Max(deckBuilding.weight, 0);
                    }
                }
                if (selectable.Count == 0)
                {
                    break;
                }

                DeckBuilding picked = selectable[selectable.Count - 1];
                if (weightSum > 0)
                {
                    // Weights 3, 0 and 2 sum to 5: rolls 0 to 2 pick the first, 3 and 4 the third;
                    // negative weights count as 0.
                    int roll = Helper.RandomRange(0, weightSum);
                    foreach (DeckBuilding deckBuilding in selectable)
                    {
                        roll -= Mathf.Max(deckBuilding.weight, 0);
                        if (roll < 0)
                        {
                            picked = deckBuilding;
                            break;
                        }
                    }
                }
                else
                {
                    // Every selectable weight is 0 or less here, so weights are ignored.
                    picked = selectable[Helper.RandomRange(0, selectable.Count)];
                }

                remainingBudget -= GetDeckBuildingCost(picked);
                OnDeckBuildingPicked(picked.buildingType, unlockedBuildings);

                // Picks of the same building and legendary type share one stack.
                BuildingStack stack = result.Find(x => x.buildingType == picked.buildingType && x.legendaryBuildingType == picked.legendaryBuildingType);
                if (stack != null)
                {
                    stack.count++;
                }
                else
                {
                    result.Add(new BuildingStack(picked.buildingType, picked.legendaryBuildingType, 1));
                }
            }

            // The leftover becomes this deck's carry for its next draw.
            deckBudgetDeterministics.SetCount((int)deckType, remainingBudget);
            CmdSetDeckBudgetDeterministics(deckBudgetDeterministics);

            foreach (BuildingStack stack in result)
            {
                // Listed once even when the building fills several stacks.
                if (newlyUnlockedBuildings.Contains(stack.buildingType) && !newlyUnlockedBuildingsInDeck.Contains(stack.buildingType))
                {
                    newlyUnlockedBuildingsInDeck.Add(stack.buildingType);
                }
            }

            AddBuildings(result);
            return result;
        }

        private static int GetDeckBuildingCost(DeckBuilding deckBuilding)
        {
            Building building = Configurations._configs.buildings.GetBuildingByType(deckBuilding.buildingType);
            int cost = building != null ? Configurations._configs.buildings.GetPointsByBuildingValue(building.BuildingValue) : 0;
            // Unknown buildings and costs below 1 cost 1, which keeps the draw loop finite.
            return Mathf.Max(cost, 1);
        }
    }
}
