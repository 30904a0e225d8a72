/*
 * Serializable handle that stores a periodic challenge by id and resolves it lazily from the game
 * manager's challenge data on first read, caching the result; assigning a challenge, or null,
 * keeps the stored id in step.
 */
using System;
using TerraScape.Connection;
using TerraScape.Leaderboards;
using TerraScape.Loca;
using TerraScape.PlayerProfile;
using MyBox;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace TerraScape.Gameplay
{
    [System.Serializable]
    public class PeriodicChallengeReference
    {        
        [SerializeField] private string id = string.Empty;     
        public string Id { get { return id; } }

        private PeriodicChallenge periodicChallenge;

        public PeriodicChallenge PeriodicChallenge
        {
            get
            {                
                // An id that matches no challenge leaves the cache null, so every later read looks
                // it up again.
                if (periodicChallenge == null && !string.IsNullOrEmpty(id))
                    periodicChallenge = GameManager.GetPeriodicChallengesData().GetPeriodicChallenge(id);

                return periodicChallenge;
            }

            set
            {
                periodicChallenge = value;

                if (periodicChallenge != null)
                    id = value.ID;
                else
                    id = string.Empty;
            }
        }        
    }
}
