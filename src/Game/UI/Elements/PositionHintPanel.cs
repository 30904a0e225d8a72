/*
 * Keeps one on-screen hint per hex cell and moves each hint to its cell's screen position.
 * Requests are reference counted per cell: a repeated create raises the hint's count, and a
 * destroy lowers it. The hint is removed only when that count falls below one. Camera and canvas
 * references are set only after the game signals initialization. From then on, positions are
 * recomputed each frame, but only while the map camera is moving.
 */
using System.Collections.Generic;
using TerraScape.Gameplay;
using TerraScape.Map;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.UI
{
    public class PositionHintPanel : Panel
    {
        [SerializeField] private Canvas       canvas;
        [SerializeField] private PositionHint pingIconPrefab;
        private                  bool         initialized;
        private                  Camera       mainCamera;
        private HexMapCamera hexMapCamera;

        private                  RectTransform                        rect;
        private                  Dictionary<HexCell, PositionHint> pingHints = new Dictionary<HexCell, PositionHint>();
        /// <summary>
        /// Set in Awake; before then Instance falls back to searching the scene.
        /// </summary>
        private static           PositionHintPanel                 instance;

        public static PositionHintPanel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<PositionHintPanel>();
                }

                return instance;
            }
        }

        /// <summary>
        /// Canvas size in screen pixels, e.g. a sizeDelta.x of 1920 at scale factor 0.5 gives 960;
        /// rect is only assigned after initialization.
        /// </summary>
        public float Width  => rect.sizeDelta.x * canvas.scaleFactor;
        public float Height => rect.sizeDelta.y * canvas.scaleFactor;
        public float ScaleFactor => canvas.scaleFactor;

        private void Awake()
        {
            instance = this;
        }

        public override void Start() {
            base.Start();
            Game.currentGame.onGameInitializationComplete += Initialize;
        }

        private void Initialize()
        {
            SetReferences();
            this.initialized = true;
        }

        private void SetReferences()
        {
            this.rect         = canvas.GetComponent<RectTransform>();
            this.mainCamera   = Camera.main;
            this.hexMapCamera = HexMapCamera._hexMapCamera;
        }

        private void Update()
        {
            // The short-circuit keeps hexMapCamera from being read before Initialize has set it.
            OnUpdate(this.initialized && hexMapCamera.IsMoving);
        }

        private void OnUpdate(bool state = true)
        {
            if (state)
            {
                UpdatePositions();
            }
        }

        private void UpdatePositions()
        {
            foreach (var hint in this.pingHints)
            {
                SetCellPosition(hint.Value, hint.Key);
            }
        }

        private void SetCellPosition(PositionHint hint, HexCell hexCell)
        {
            hint.SetCellPosition(hexCell.Position, GetScreenSpacePosition(hexCell));
        }

        private Vector2 GetScreenSpacePosition(HexCell hexCell)
        {
            // WorldToScreenPoint returns a Vector3; the depth component is dropped when converted
            // to Vector2.
            return mainCamera.WorldToScreenPoint(hexCell.WorldPosition);
        }

        public void TryCreatePingHint(HexCell hexCell)
        {
            this.pingHints.TryGetValue(hexCell, out var existingHint);
            if (existingHint == null)
            {
                existingHint = Instantiate(pingIconPrefab, content);
                existingHint.Initialize(hexCell);
                // Before initialization there is no camera, so the position is first set by
                // UpdatePositions once the map camera moves.
                if (this.initialized)
                {
                    existingHint.SetCellPosition(hexCell.Position, GetScreenSpacePosition(hexCell));
                }

                this.pingHints.TryAdd(hexCell, existingHint);
            }
            else
            {
                existingHint.IncreaseHintCount();
            }
        }

        public void TryDestroyPingHint(HexCell hexCell)
        {
            this.pingHints.TryGetValue(hexCell, out var targetHint);
            if (targetHint != null)
            {
                // A cell pinged twice needs two destroy calls before its hint is removed, since
                // only a count below 1 destroys it.
                if (targetHint.DecreaseHintCount() < 1)
                {
                    Destroy(targetHint.gameObject);
                    this.pingHints.Remove(hexCell);
                }
            }
        }
    }
}
