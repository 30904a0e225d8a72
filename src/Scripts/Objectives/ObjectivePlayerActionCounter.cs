/*
 * Connects objective counters to the current game's player action and undo events. Initialize
 * creates one ObjectivePlayerActionListener, which subscribes OnUpdatePlayerAction and
 * OnUndoPlayerAction to Game.currentGame. Each action then calls CheckAndUpdateProgress with +1,
 * and each undo calls it with -1; subclasses override that method to decide which actions count.
 * The listener is unregistered on disable and again when the counter is reached, and its active
 * flag keeps repeated calls from subscribing or removing handlers twice.
 */
namespace TerraScape.Objectives
{
    using Gameplay;
    using System;

	public abstract class ObjectivePlayerActionCounter : ObjectiveCounter
	{
		protected ObjectivePlayerActionListener playerActionListener;
        
        public override ObjectiveCounter Initialize()
        {
			base.Initialize();
            RegisterActions();
            return this;
        }

		protected override void OnDisable()
		{
			base.OnDisable();
			UnRegisterActions();
		}

		public override void OnReachedCounter()
		{
			base.OnReachedCounter();
			UnRegisterActions();
		}

		void RegisterActions()
		{
			// Because the field is not cleared on unregister, a listener is created at most once
			// per instance, and a later Initialize does not subscribe again. ValidPlayerActions
			// lets a subclass refuse registration.
			if (Game.currentGame != null && playerActionListener == null && ValidPlayerActions())
                playerActionListener = new ObjectivePlayerActionListener(
					OnUpdatePlayerAction,
					OnUndoPlayerAction);
        }

        protected void OnUndoPlayerAction(PlayerAction action)
        {
            CheckAndUpdateProgress(action, -1);
        }
		protected void OnUpdatePlayerAction(PlayerAction action)
		{
			CheckAndUpdateProgress(action, 1);
        }

        void UnRegisterActions()
        {
            // Unregister reads Game.currentGame, so this is skipped when no game exists.
            if (Game.currentGame != null && playerActionListener != null && ValidPlayerActions())
                playerActionListener.Unregister();

        }


        protected virtual bool ValidPlayerActions()
        {
            if (Game.currentGame == null)
                return false;

            return true;
        }

		/// <summary>
		/// The default ignores every action, so a subclass that does not override this never
		/// changes its progress.
		/// </summary>
		protected virtual void CheckAndUpdateProgress(PlayerAction playerAction, int amount) { }


    }

	/// <summary>
	/// Wraps a pair of handlers so they can be attached to and detached from the current game's
	/// player action events as one unit.
	/// </summary>
	public sealed class ObjectivePlayerActionListener
    {
        /// <summary>
        /// True between Register and Unregister; it makes both calls idempotent.
        /// </summary>
        bool active;

        Action<PlayerAction> onUpdatePlayerAction;
        Action<PlayerAction> onUndoPlayerAction;
        public ObjectivePlayerActionListener() {}
        /// <summary>
        /// With register left true, the handlers are attached at once, which requires
        /// Game.currentGame to be non-null.
        /// </summary>
        public ObjectivePlayerActionListener(Action<PlayerAction> onUpdatePlayerAction, Action<PlayerAction> onUndoPlayerAction, bool register = true)
        {
           this.onUpdatePlayerAction = onUpdatePlayerAction;
           this.onUndoPlayerAction = onUndoPlayerAction;
            
            if (register)
                Register();

        }

        public void Register()
        {
            if (active)
                return;

            // The game events receive the delegate values stored at this moment.
            Game.currentGame.onUpdatePlayerAction += onUpdatePlayerAction;
            Game.currentGame.onUndoPlayerAction += onUndoPlayerAction;
            active = true;

        }

        public void Unregister()
        {
            if (!active)
                return;

            Game.currentGame.onUpdatePlayerAction -= onUpdatePlayerAction;
            Game.currentGame.onUndoPlayerAction -= onUndoPlayerAction;
            active = false;

        }

        /// <summary>
        /// This changes only the stored delegate. A handler added while active reaches the game
        /// only at a later Register, and Unregister removes whatever the field holds at that time.
        /// </summary>
        public ObjectivePlayerActionListener AddOnUpdateListener(Action<PlayerAction> action)
        {
            onUpdatePlayerAction += action;
            return this;
        }

        public ObjectivePlayerActionListener AddOnUndoListener(Action<PlayerAction> action)
        {
            onUndoPlayerAction += action;
            return this;
        }

        public ObjectivePlayerActionListener RemoveOnUpdateListener(Action<PlayerAction> action)
        {
            onUpdatePlayerAction -= action;
            return this;
        }

        public ObjectivePlayerActionListener RemoveOnUndoListener(Action<PlayerAction> action)
        {
            onUndoPlayerAction -= action;
            return this;
        }
	}   
}
