/*
 * Holds which global stat a meta objective tracks, exposes it read-only, and turns off the
 * displayed objective entry before base late initialization runs.
 */
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class GlobalStatObjective : MetaObjective
    {
        [SerializeField] GlobalStatType globalStatType;
        public GlobalStatType GlobalStatType { get => globalStatType; }

        protected override void LateInitialize()
        {
            CreateDisplayObjective = false;
            base.LateInitialize();
        }

        public override bool CanCreateEvent()
        {
            return base.CanCreateEvent();
        }
    }
}
