using System.Collections.Generic;
using UnityEngine;

namespace BrateRex.UI
{
    /// <summary>
    /// Mutual exclusion for building skill panels: click on world empty space closes all;
    /// open another panel closes the previous one. Panel UI (child Image) stays clickable.
    /// </summary>
    public static class BuildingSkillPanelGroup
    {
        /// <summary>
        /// Static and shared by every panel in the scene; entries are added and removed only
        /// through the panels' enable and disable hooks.
        /// </summary>
        private static readonly List<HoverPopupInputSystem> _panels = new List<HoverPopupInputSystem>();
        /// <summary>
        /// Starts at -1 so a click on frame 0 is still processed.
        /// </summary>
        private static int _lastProcessedFrame = -1;

        /// <summary>
        /// Registers a panel. Called from HoverPopupInputSystem.OnEnable.
        /// </summary>
        public static void Register(HoverPopupInputSystem panel)
        {
            // Guards against double registration, so a repeated OnEnable never makes a panel get
            // Hide/Show twice per pass.
            if (panel == null || _panels.Contains(panel))
            {
                return;
            }

            _panels.Add(panel);
        }

        /// <summary>
        /// Unregisters a panel. Called from HoverPopupInputSystem.OnDisable.
        /// </summary>
        public static void Unregister(HoverPopupInputSystem panel)
        {
            if (panel == null)
            {
                return;
            }

            _panels.Remove(panel);
        }

        /// <summary>
        /// True while at least one panel is registered.
        /// </summary>
        public static bool HasPanels => _panels.Count > 0;

        /// <summary>
        /// timeScale &lt;= 0 covers game over and any other pause, without each pause source
        /// needing to report itself here.
        /// </summary>
        private static bool IsBuildingInteractionBlocked =>
            Time.timeScale <= 0f ||
            PauseMenu.IsMenuOpen ||
            EndingSlideshowController.IsBlockingInteraction;

        /// <summary>
        /// True while dragon/building skill interaction should be disabled (pause / menu).
        /// </summary>
        public static bool IsInteractionBlocked => IsBuildingInteractionBlocked;

        /// <summary>
        /// Processes world click once per frame; call only from the owner whose Update runs first.
        /// </summary>
        public static void ProcessClick(HoverPopupInputSystem source)
        {
            // Only the first caller per frame gets through; further calls in the same frame are
            // no-ops, whichever panel calls.
            if (source == null || Time.frameCount == _lastProcessedFrame)
            {
                return;
            }

            if (IsBuildingInteractionBlocked)
            {
                return;
            }

            // The frame is stamped before the pointer read, so a frame with no pointer position
            // still counts as handled.
            _lastProcessedFrame = Time.frameCount;

            if (!source.TryGetPointerScreenPosition(out Vector2 pointerScreenPosition))
            {
                return;
            }

            // Clicks on an open panel's own UI are swallowed first, so using its buttons never
            // closes or switches panels.
            for (int i = 0; i < _panels.Count; i++)
            {
                HoverPopupInputSystem panel = _panels[i];
                if (panel.IsOpen && panel.IsPointerOverPanelUi(pointerScreenPosition))
                {
                    return;
                }
            }

            // The first registered panel whose collider is hit wins. Others are hidden before it
            // is shown, so only one stays open.
            for (int i = 0; i < _panels.Count; i++)
            {
                HoverPopupInputSystem panel = _panels[i];
                if (panel.IsPointerOverCollider(pointerScreenPosition))
                {
                    NotifyOpened(panel);
                    panel.Show();
                    return;
                }
            }

            // Reached only when the click hit neither panel UI nor a collider, i.e. empty world
            // space.
            CloseAll();
        }

        /// <summary>
        /// Closes all panels except the one that just opened.
        /// </summary>
        public static void NotifyOpened(HoverPopupInputSystem owner)
        {
            for (int i = 0; i < _panels.Count; i++)
            {
                HoverPopupInputSystem panel = _panels[i];
                if (panel != owner)
                {
                    panel.Hide();
                }
            }
        }

        /// <summary>
        /// Closes every registered panel.
        /// </summary>
        public static void CloseAll()
        {
            for (int i = 0; i < _panels.Count; i++)
            {
                _panels[i].Hide();
            }
        }
    }
}
