// `screen`: what a player would see, as text: the scene, the board, the visible texts, the open
// popups, the sounds playing and the buttons that can be pressed.
using System.Linq;
using System.Text;
using Assets.Scripts.Game.Models.Blocks;
using Assets.Scripts.Game.Models.Blocks.BlockModels;
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Helpers.UI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public static class ScreenView
    {
        /// <summary>
        /// One character per cell, as Cell chooses it. It is printed beside the board heading so
        /// the picture can be read without other help.
        /// </summary>
        public const string Legend = ". empty  # basis  F faller  u unstable  s spilled  t topping  H hard  L liquid  B bomb  A ad  * star";

        /// <summary>
        /// Builds the text from whatever objects the active scene holds, in a fixed order. Popups
        /// are written as none when there are none, and the buttons line is always written. The
        /// board and every other section are left out when they have nothing to show.
        /// </summary>
        public static string Render()
        {
            var sb = new StringBuilder();
            sb.AppendLine("scene: " + SceneManager.GetActiveScene().name);
            var level = Object.FindObjectOfType<LevelManager>();
            // No board is drawn until a LevelManager exists and its grid reports IsInitialized.
            if (level != null && level.Grid != null && level.Grid.IsInitialized)
            {
                sb.AppendLine("board:  (" + Legend + ")");
                // Rows are printed from the top down so the picture is the right way up: on a grid
                // of height 3 the rows come out as 2, 1, 0.
                for (var y = level.Grid.Dimensions.y - 1; y >= 0; y--)
                {
                    // The row number is padded to three characters, so y 7 gives "  7 |" and every
                    // row prefix is five characters wide.
                    sb.Append(y.ToString().PadLeft(3)).Append(" |");
                    for (var x = 0; x < level.Grid.Dimensions.x; x++) sb.Append(Cell(level.Grid[x, y]));
                    sb.AppendLine("|");
                }
                // The column ruler shows the last digit of each x under its cell, shifted by five
                // spaces to match the row prefix; column 12 shows as 2.
                sb.AppendLine("     " + string.Concat(Enumerable.Range(0, level.Grid.Dimensions.x).Select(x => (x % 10).ToString())));
            }
            // Texts from both UI Text and TextMeshPro are kept unless empty, or unless the object
            // has a parent and a Block sits on it or above it.
            var texts = Object.FindObjectsOfType<Text>().Select(t => (t.gameObject, t.text))
                .Concat(Object.FindObjectsOfType<TMP_Text>().Select(t => (t.gameObject, t.text)))
                .Where(t => !string.IsNullOrEmpty(t.text) && !(t.gameObject.transform.parent != null && t.gameObject.GetComponentInParent<Block>() != null));
            // Newlines become spaces so each text stays on one output line.
            foreach (var (go, text) in texts) sb.AppendLine($"text {go.name}: {text.Replace("\n", " ")}");
            var toggles = Object.FindObjectsOfType<VisualToggle>().Select(t => t.gameObject.name + (t.State ? " on" : " off")).ToList();
            if (toggles.Any()) sb.AppendLine("toggles: " + string.Join(", ", toggles));
            var popups = Object.FindObjectsOfType<Popup>().Select(p => p.GetType().Name).ToList();
            sb.AppendLine("popups: " + (popups.Any() ? string.Join(", ", popups) : "none"));
            // A tutorial hint is any MonoBehaviour in the tutorial views namespace except
            // TutorialPopup. Repeats of one type are counted, so three of a type give "Name x3".
            var hints = Object.FindObjectsOfType<MonoBehaviour>()
                .Where(m => m.GetType().Namespace == "Assets.Scripts.Game.Views.UI.Tutorial" && m.GetType().Name != "TutorialPopup")
                .GroupBy(m => m.GetType().Name).Select(g => g.Count() > 1 ? g.Key + " x" + g.Count() : g.Key).ToList();
            if (hints.Any()) sb.AppendLine("tutorial hints: " + string.Join(", ", hints));
            // Only sources playing now are listed, with the volume at most two decimals: 0.5 shows
            // as 0.5 and 0.333 as 0.33.
            var audio = Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying).Select(a => $"{a.clip.name} (volume {a.volume:0.##})").ToList();
            if (audio.Any()) sb.AppendLine("audio: " + string.Join(", ", audio));
            var banner = Object.FindObjectOfType<Assets.Scripts.Game.Views.UI.GameUI.HighScoreNotificationView>();
            // The banner counts as shown only while its first child object is active.
            if (banner != null && banner.transform.GetChild(0).gameObject.activeSelf) sb.AppendLine("banner: new high score");
            // Buttons that are not interactable are marked (off); Distinct folds buttons with the
            // same name and state into one entry.
            var buttons = Object.FindObjectsOfType<Button>()
                .Select(b => b.gameObject.name + (b.IsInteractable() ? "" : " (off)")).Distinct();
            sb.AppendLine("buttons: " + string.Join(", ", buttons));
            return sb.ToString();
        }

        /// <summary>
        /// Chooses by priority: empty or disabled first, then a star, then the extension kind, then
        /// the block type. A hard block carrying a star therefore shows '*'.
        /// </summary>
        private static char Cell(Block block)
        {
            if (block == null || !block.Enabled) return '.';
            if (block.HasStar) return '*';
            switch (block.BlockExtension)
            {
                case HardBlockExtension _: return 'H';
                case LiquidBlockExtension _: return 'L';
                case BombBlockExtension _: return 'B';
                case AdBlockExtension _: return 'A';
            }
            // Any type not listed here shows '#', the legend's basis mark.
            switch (block.Type)
            {
                case BlockType.Faller: return 'F';
                case BlockType.Unstable: return 'u';
                case BlockType.Spilled: return 's';
                case BlockType.Topping: return 't';
                default: return '#';
            }
        }
    }
}
