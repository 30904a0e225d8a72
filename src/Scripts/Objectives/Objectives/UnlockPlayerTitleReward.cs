/*
 * Meta reward that unlocks a player title. On completion it adds the title ID to the profile's
 * newly unlocked titles, and the display shows the profile's localized name for that ID.
 */
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.PlayerProfile;
using TerraScape.Settings;
using UnityEngine;

namespace TerraScape.Objectives
{
	public class UnlockPlayerTitleReward : ObjectiveReward, IGroupDescription
	{
		/// <summary>
		/// Hidden in the inspector, so the ID is set through TitleID.
		/// </summary>
		[SerializeField, HideInInspector]
		string titleID = string.Empty;

		public string TitleID {  get { return titleID; } set { titleID = value; }  }

        public string GetGroup => "Meta Reward/";


        public override void Initialize(BaseObjective baseObjective)
        {
            base.Initialize(baseObjective);

        }

        protected override string GetRewardDisplay()
        {
            return LocaDB.Get( GetTextLocaID(), CurrentSettings.currentLanguage);
        }

        public override void OnComplete()
        {
            base.OnComplete();
            MetaProgression.GetPlayerProfileData().AddNewlyUnlockedTitle(TitleID);
        }

        protected override string GetTextLocaID()
        {
            return MetaProgression.GetPlayerProfileData().GetTitleLocaID(this.TitleID);
        }


    }
}
