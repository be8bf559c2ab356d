/*
 * Drives both tutorials through the commands a player would type, then checks hints, board cells,
 * prefs and analytics events. The basic test walks a first run through tap, slide and four matches
 * into Classic play. The blocked-row tests swap in a hand-made round whose drop leaves row 0
 * closed, then expect the two popups, or none once the tutorial is done. Analytics logs are
 * cleared first where steps are compared.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Scripts.Game.Controllers;
using Assets.Scripts.Game.Models.Blocks.BlockModels;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Game.Views.Grid;
using Assets.Scripts.Game.Views.UI.Tutorial;
using CodeStage.AntiCheat.ObscuredTypes;
using Firebase.Analytics;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>The basic tutorial of a first run and the blocked-row tutorial of the first closed row.</summary>
    public class TutorialTests
    {
        /// <summary>Types the player's commands, as a person would.</summary>
        private static void Type(Session session, params string[] commands)
        {
            // Execute returns null for an accepted command, so error text fails the test at the
            // command that caused it.
            foreach (var command in commands) Assert.Null(Program.Execute(session, command));
        }

        /// <summary>The text of the tutorial's hint bubble while it shows one.</summary>
        private static string Hint =>
            Object.FindObjectsOfType<TutorialTextBox>().Select(b => b.GetComponentInChildren<Text>()).FirstOrDefault(t => t != null)?.text;

        /// <summary>
        /// Keeps tutorial_step events and takes the text after step_name= without the closing
        /// brace, so an event ending in step_name=match1} yields match1.
        /// </summary>
        private static string[] Steps() =>
            FirebaseAnalytics.Events.Where(e => e.StartsWith("tutorial_step")).Select(e => e.Split("step_name=")[1].TrimEnd('}')).ToArray();

        private static void ClearAnalytics()
        {
            FirebaseAnalytics.Events.Clear();
            UnityEngine.Analytics.Analytics.Events.Clear();
        }

        /// <summary>Waits for a match step to free its first cell, draws the shape, then presses the shown drop button.</summary>
        private static void Match(Session session, TutorialController tutorial, Vector2Int first, params string[] commands)
        {
            // A cell without the tutorial extension reads as null, which never equals false, so
            // the wait ends only on a real unlock.
            Assert.True(session.RunUntil(() => Play.Level.Grid[first.x, first.y].GetTutorialBlockExtension()?.Locked == false, 15f));
            Type(session, commands);
            // The drop button only shows once the shape is drawn, which also confirms the commands
            // took effect.
            Assert.True(session.RunUntil(() => tutorial.DropButton.gameObject.activeInHierarchy, 10f));
            Type(session, "click DropButton");
        }

        [Fact]
        public void A_first_run_teaches_tap_slide_and_four_matches_then_plays_on_in_Classic()
        {
            ClearAnalytics();
            var session = Play.Start("Game");
            var level = Play.Level;
            var tutorial = session.Find<TutorialController>();
            // At the start the drop and pause buttons are hidden, the world is dimmed and the tap
            // hint shows.
            Assert.False(tutorial.DropButton.gameObject.activeSelf);
            Assert.False(tutorial.PauseButton.gameObject.activeSelf);
            Assert.True(tutorial.WorldDimmer.gameObject.activeSelf);
            Assert.Equal("Tap the empty cell to place a block.", Hint);
            Assert.Equal(2, Object.FindObjectsOfType<TutorialAnimation>().Length);

            // The hint must be accepted before taps reach the board; the one-second wait lets it
            // close.
            Type(session, "click AcceptButton", "wait 1", "tap 3 1");
            Assert.True(session.RunUntil(() => Hint == "Tap the block again to remove it.", 3f));
            Type(session, "tap 3 1");
            Assert.True(session.RunUntil(() => Hint == "Slide your finger along the row to fill it with blocks.", 3f));
            // Five ghosts mark the slide's cells, columns 1 to 5 of row 1.
            Assert.Equal(5, Object.FindObjectsOfType<TutorialBlockGhost>().Length);
            // A slide that stops short is taken back when the finger lifts.
            Type(session, "drag 1 1 4 1");
            Assert.DoesNotContain(Enumerable.Range(1, 5), x => level.Grid[x, 1].Enabled);
            Type(session, "drag 1 1 5 1");
            Assert.True(session.RunUntil(() => Hint == "Slide along the blocks to remove them.", 3f));
            // Sliding back removes the row just filled.
            Type(session, "drag 5 1 1 1");

            // Each match waits for its own first cell and ends with a fast drop, so match and
            // fast_drop steps come in pairs.
            Match(session, tutorial, new Vector2Int(1, 0), "drag 1 0 4 0", "tap 2 1");
            Match(session, tutorial, new Vector2Int(3, 0), "drag 3 1 3 0", "tap 4 0");
            Match(session, tutorial, new Vector2Int(6, 0), "tap 3 0", "drag 6 0 6 1");
            Match(session, tutorial, new Vector2Int(0, 0), "drag 0 0 3 0", "tap 1 1", "drag 5 0 6 0", "tap 6 1");

            var gameData = Play.Resolve<GameData>();
            // After the fourth drop the mode is Classic, the pref is stored, difficulty is Medium
            // and the normal controls return without the dimmer.
            Assert.True(session.RunUntil(() => gameData.GameMode.Value == GameMode.Classic, 5f));
            Assert.True(ObscuredPrefs.GetBool(TutorialData.BasicTutorialCompletedPref));
            Assert.Equal(Difficulty.Medium, gameData.Difficulty);
            Assert.True(tutorial.DropButton.gameObject.activeSelf);
            Assert.True(tutorial.PauseButton.gameObject.activeSelf);
            Assert.False(tutorial.WorldDimmer.gameObject.activeSelf);
            Assert.Equal(new[] { "create", "delete", "slide_create", "slide_delete", "match1", "fast_drop1", "match2", "fast_drop2",
                "match3", "fast_drop3", "match4", "fast_drop4" }, Steps());
            Assert.Contains("tutorial_start {tutorial_id=BasicTutorial}", FirebaseAnalytics.Events);
            Assert.Contains("start {mode=Classic}", FirebaseAnalytics.Events);
            Assert.Contains(UnityEngine.Analytics.Analytics.Events, e => e.Contains("step_name=fast_drop4"));

            // The next round is a free one: any cell can be drawn.
            var rounds = 0;
            // Counting rounds makes the tap below land in the round after the tutorial.
            level.OnLevelInitilized += () => rounds++;
            Assert.True(session.RunUntil(() => rounds > 0, 10f));
            Type(session, "tap 5 0");
            Assert.True(level.Grid[5, 0].Enabled);
            // The basic tutorial's hints go, one every 3 s.
            Assert.Contains("tutorial hints: TutorialBlockGhost", ScreenView.Render());
            // Up to 30 seconds is allowed for every ghost and animation to go.
            Assert.True(session.RunUntil(() => !Regex.IsMatch(ScreenView.Render(), "TutorialBlockGhost|TutorialAnimation"), 30f));
            Assert.Empty(EngineLoop.Exceptions);
        }

        /// <summary>
        /// Replaces the round with one whose faller covers columns 0 and 1; the player draws (0,0) and
        /// drops, so the faller rests on it and (1,0) is left closed for the next round.
        /// </summary>
        private static void CloseRowZero(Session session)
        {
            var level = Play.Level;
            var faller = new BlockSetData();
            // One row, seven wide, with only columns 0 and 1 present.
            faller.InitializeAll(new Vector2Int(7, 1));
            faller.GetBlockInfo(new Vector2Int(0, 0)).Exists = true;
            faller.GetBlockInfo(new Vector2Int(1, 0)).Exists = true;
            var basis = new BlockSetData();
            basis.InitializeAll(new Vector2Int(7, 2));
            // The running round is reset before the new blocks are loaded.
            level.ResetLevel();
            level.InitLevel(7, new LevelBlocksData { Basis = basis, Faller = faller, FallerSpawnOffset = 10 });
            Type(session, "tap 0 0", "click DropButton");
            // Row 0 must be found closed within 3 seconds of the drop.
            Assert.True(session.RunUntil(() => level.Grid.FindHighestClosedRow(8) == 0, 3f));
        }

        private static Material CellMaterial(int x, int y) =>
            Object.FindObjectOfType<GridVisualizerView>().transform.GetChild(7 * y + x).GetComponent<Renderer>().sharedMaterial;

        [Fact]
        public void The_first_closed_row_blinks_is_pointed_at_and_explained_in_two_popups_then_stored_as_done()
        {
            ClearAnalytics();
            // The callback clears the completion pref before start, so the tutorial runs again.
            var session = Play.StartGame(() => ObscuredPrefs.SetBool(TutorialData.BlockedBlockTutorialCompletedPref, false));
            var tutorial = session.Find<TutorialController>();
            Assert.NotNull(tutorial);
            CloseRowZero(session);

            Assert.True(session.RunUntil(() => ScreenView.Render().Contains("text Text: Oops, that row doesn't match. Fill the gap to clear it!"), 2f));
            var screen = ScreenView.Render();
            Assert.Contains("text Label: Next", screen);
            Assert.DoesNotContain("DropButton", screen);
            Assert.DoesNotContain("PauseButton", screen);
            var blinking = Resources.Load<Material>("Game/Material/BlinkingGridBlocked");
            // Only the closed cell blinks; the cell above it has no material.
            Assert.Same(blinking, CellMaterial(1, 0));
            Assert.Null(CellMaterial(1, 1));
            var pointers = Object.FindObjectOfType<TutorialMultiCellPointer>().GetComponentsInChildren<Renderer>();
            // One pointer sits on the closed cell and one above it, compared in x and y only.
            Assert.Equal(new[] { new Vector2Int(1, 0), new Vector2Int(1, 1) }.Select(c => (Vector2)Play.Level.Grid.GetIndexLocation(c, true)),
                pointers.Select(p => (Vector2)p.transform.position));
            // The board is locked and the faller held while the popups are up.
            Type(session, "tap 3 0", "wait 1");
            // During the popups the tap is ignored and the fall speed stays at zero.
            Assert.False(Play.Level.Grid[3, 0].Enabled);
            Assert.Equal(0f, Play.Level.SpeedMultiplier);

            Type(session, "click TutorialNextButton");
            Assert.True(session.RunUntil(() => ScreenView.Render().Contains("text Text: Perfect match! Full rows are cleared for points."), 2f));
            Assert.Contains("text Label: OK", ScreenView.Render());
            Type(session, "click TutorialNextButton");
            // The controller is destroyed after the second popup, which Unity's equality reads as
            // null.
            Assert.True(session.RunUntil(() => tutorial == null, 2f));

            Assert.True(ObscuredPrefs.GetBool(TutorialData.BlockedBlockTutorialCompletedPref));
            Assert.NotSame(blinking, CellMaterial(1, 0));
            Assert.NotNull(CellMaterial(1, 0));
            Assert.DoesNotContain("tutorial hints", ScreenView.Render());
            Assert.Contains("DropButton", ScreenView.Render());
            // Only the two popup steps appear, as the log was cleared before this test.
            Assert.Equal(new[] { "popup_next1", "popup_next2" }, Steps());
            Assert.Contains("tutorial_complete {tutorial_id=BasicTutorial}", FirebaseAnalytics.Events);
            // With the popups gone, taps fill cells again.
            Type(session, "tap 3 1");
            Assert.True(Play.Level.Grid[3, 1].Enabled);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void A_player_past_the_blocked_row_tutorial_never_sees_it_again()
        {
            // Without the callback clearing the pref, no tutorial controller exists.
            var session = Play.StartGame();
            Assert.Null(session.Find<TutorialController>());
            CloseRowZero(session);
            // A second after the row closes there is still no popup, and the drop button stays.
            session.Wait(1f);
            Assert.Null(session.Find<TutorialPopup>());
            Assert.Contains("DropButton", ScreenView.Render());
        }
    }
}
