/*
 * Records one player action as a serializable value. It holds the kind of action, an optional
 * target cell, up to two enum values stored as integers, a count and a point value. Build and
 * extra-card actions also keep the cell and building data lists the caller passes in. Each
 * constructor sets actionType from its argument types and, for the two placement constructors,
 * from whether prevBuiltBuildings holds anything. It sets every field it does not use to null or
 * zero, so readers must switch on actionType to know how enumIndex, enumIndex2 and count are
 * meant.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Map;

namespace TerraScape.Gameplay
{
    [System.Serializable]
    public class PlayerAction
    {
        /// <summary>
        /// Each member has an explicit value, so the integer Unity serializes for a stored action
        /// stays the same if members are reordered or new ones are inserted between them.
        /// </summary>
        public enum PlayerActionType
        {
            Built = 1,
            BuiltAndMerged = 2,
            UsedExtra = 3,
            SelectedDeck = 4,
            UpgradedKeep = 5,
            DeckSelectionOpened = 6,
            DeckChoiceOpened = 7,
            DeckChosen = 8,
            RecycledBuilding = 9,
            RecycledExtra = 10,
            RecycledGameOver = 11,
            SelectedExtra = 12,
            UsedExtraAndMerged = 13,
            DeckTreeOpened = 14,
            GameOver = 99
        }
        /// <summary>
        /// Decides how the other fields are read; for example, enumIndex holds a BuildingType for
        /// Built but an ExtraCardType for UsedExtra.
        /// </summary>
        public PlayerActionType actionType;

        public HexCell cell;
        /// <summary>
        /// enumIndex and enumIndex2 hold enum values cast to int; outside the general constructor,
        /// enumIndex2 is only set by the building constructors, where it carries the
        /// LegendaryBuildingType.
        /// </summary>
        public int enumIndex;
        public int enumIndex2;
        public int count;
        public int points;
        public List<HexCellData> prevCellDatas;
        public List<BuiltBuilding> prevBuiltBuildings;
        public BuiltMergedBuilding? prevBuiltMergedBuilding;
        /// <summary>
        /// Placement of a building. A null or empty prevBuiltBuildings gives Built and stores null,
        /// so an empty list is never kept; otherwise the action is BuiltAndMerged. Both lists are
        /// stored by reference, so later changes by the caller show up here.
        /// </summary>
        public PlayerAction(HexCell cell, BuildingType builtBuilding, LegendaryBuildingType legendaryBuildingType, int points, List<HexCellData> prevMergeCellData = null, List<BuiltBuilding> prevBuiltBuildings = null)
        {
            if (prevBuiltBuildings == null || prevBuiltBuildings.Count == 0)
            {
                actionType = PlayerActionType.Built;
                this.cell = cell;
                this.enumIndex = (int)builtBuilding;
                this.enumIndex2 = (int)legendaryBuildingType;
                this.count = 0;
                this.points = points;
                this.prevCellDatas = prevMergeCellData;
                this.prevBuiltBuildings = null;
                this.prevBuiltMergedBuilding = null;
            }
            else
            {
                actionType = PlayerActionType.BuiltAndMerged;
                this.cell = cell;
                this.enumIndex = (int)builtBuilding;
                this.enumIndex2 = (int)legendaryBuildingType;
                this.count = 0;
                this.points = points;
                this.prevCellDatas = prevMergeCellData;
                this.prevBuiltBuildings = prevBuiltBuildings;
                this.prevBuiltMergedBuilding = null;
            }
        }

        /// <summary>
        /// Use of an extra card. In the UsedExtra branch, prevExtraCellData becomes a one-item
        /// prevCellDatas, and prevBuiltBuilding becomes a one-item list only when it has a value;
        /// prevMergeCellData is not stored. In the UsedExtraAndMerged branch both lists are copied,
        /// so prevMergeCellData must then be non-null, since the List copy constructor throws on
        /// null.
        /// </summary>
        public PlayerAction(HexCell cell, ExtraCardType usedExtra, int points, HexCellData prevExtraCellData, BuiltBuilding? prevBuiltBuilding, BuiltMergedBuilding? builtMergedBuilding, List<HexCellData> prevMergeCellData = null, List<BuiltBuilding> prevBuiltBuildings = null)
        {
            if (prevBuiltBuildings == null || prevBuiltBuildings.Count == 0)
            {
                actionType = PlayerActionType.UsedExtra;
                this.cell = cell;
                this.enumIndex = (int)usedExtra;
                this.enumIndex2 = 0;
                this.count = 0;
                this.points = points;
                this.prevCellDatas = new List<HexCellData>() { prevExtraCellData };
                this.prevBuiltBuildings = prevBuiltBuilding.HasValue ? new List<BuiltBuilding>() {prevBuiltBuilding.Value} : null;
                this.prevBuiltMergedBuilding = builtMergedBuilding;
            }
            else
            {
                actionType = PlayerActionType.UsedExtraAndMerged;
                this.cell = cell;
                this.enumIndex = (int)usedExtra;
                this.enumIndex2 = 0;
                this.count = 0;
                this.points = points;
                this.prevCellDatas = new List<HexCellData>(prevMergeCellData);
                this.prevBuiltBuildings = new List<BuiltBuilding>(prevBuiltBuildings);
                this.prevBuiltMergedBuilding = builtMergedBuilding;
            }
        }

        public PlayerAction(DeckType deck)
        {
            actionType = PlayerActionType.SelectedDeck;
            this.cell = null;
            this.enumIndex = (int)deck;
            this.enumIndex2 = 0;
            this.count = 0;
            this.points = 0;
            this.prevCellDatas = null;
            this.prevBuiltBuildings = null;
            this.prevBuiltMergedBuilding = null;
        }

        public PlayerAction(ExtraCardType extra)
        {
            actionType = PlayerActionType.SelectedExtra;
            this.cell = null;
            this.enumIndex = (int)extra;
            this.enumIndex2 = 0;
            this.count = 0;
            this.points = 0;
            this.prevCellDatas = null;
            this.prevBuiltBuildings = null;
            this.prevBuiltMergedBuilding = null;
        }

        public PlayerAction(BuildingType building, LegendaryBuildingType legendaryBuildingType, int count, int points)
        {
            actionType = PlayerActionType.RecycledBuilding;
            this.cell = null;
            this.enumIndex = (int)building;
            this.enumIndex2 = (int)legendaryBuildingType;
            this.count = count;
            this.points = points;
            this.prevCellDatas = null;
            this.prevBuiltBuildings = null;
            this.prevBuiltMergedBuilding = null;
        }

        /// <summary>
        /// Differs from PlayerAction(ExtraCardType) only by the count and points arguments, which
        /// select RecycledExtra instead of SelectedExtra.
        /// </summary>
        public PlayerAction(ExtraCardType extra, int count, int points)
        {
            actionType = PlayerActionType.RecycledExtra;
            this.cell = null;
            this.enumIndex = (int)extra;
            this.enumIndex2 = 0;
            this.count = count;
            this.points = points;
            this.prevCellDatas = null;
            this.prevBuiltBuildings = null;
            this.prevBuiltMergedBuilding = null;
        }

        /// <summary>
        /// General form for action types with no dedicated constructor, such as the deck screen
        /// types or GameOver; the caller passes enum values already cast to int, and the prev
        /// fields stay null.
        /// </summary>
        public PlayerAction(PlayerActionType actionType, HexCell cell = null, int enumIndex = 0, int enumIndex2 = 0, int count = 0, int points = 0)
        {
            this.actionType = actionType;
            this.cell = cell;
            this.enumIndex = enumIndex;
            this.enumIndex2 = enumIndex2;
            this.count = count;
            this.points = points;
            this.prevCellDatas = null;
            this.prevBuiltBuildings = null;
            this.prevBuiltMergedBuilding = null;
        }
    }
}
