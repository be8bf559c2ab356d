// The player's frame loop: boots the build's scene 0 and runs frames of a fixed 1/60 s, feeding
// the engine's input as a finger or a button click would.
using System;
using System.Linq;
using Assets.Scripts.Game.Models.Levels;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    public class Session
    {
        public const float FrameTime = 1f / 60f;

        /// <summary>Prints what the stand-ins were asked after each frame; null keeps quiet.</summary>
        public Action<string> Output { get; set; }

        private readonly Recorder _recorder = new Recorder();

        /// <summary>Loads build scene 0 on a fresh engine, as the Unity player starts.</summary>
        public void Boot()
        {
            EngineLoop.Reset();
            _recorder.Reset();
            SceneList.Register();
            SceneManager.LoadScene(0);
            Frames(1);
        }

        public string ActiveScene => SceneManager.GetActiveScene().name;

        public void Frames(int count)
        {
            for (var i = 0; i < count; i++)
            {
                EngineLoop.Step(FrameTime);
                _recorder.Flush(Output);
            }
        }

        public void Wait(float seconds) => Frames(Mathf.CeilToInt(seconds / FrameTime));

        /// <summary>Runs frames until the condition holds; false if it did not within the time.</summary>
        public bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            for (var frames = Mathf.CeilToInt(maxSeconds / FrameTime); frames > 0; frames--)
            {
                if (condition()) return true;
                Frames(1);
            }
            return condition();
        }

        public T Find<T>() where T : Object => Object.FindObjectOfType<T>();

        public static Button FindButton(string name) =>
            Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == name);

        /// <summary>Clicks an active button by its object's name; says why it can't otherwise.</summary>
        public string Click(string name)
        {
            var button = FindButton(name);
            if (button == null) return $"no active button named {name}";
            if (!button.IsInteractable()) return $"button {name} is not interactable";
            button.onClick.Invoke();
            Frames(1);
            return null;
        }

        public string Type(string name, string text)
        {
            var field = Object.FindObjectsOfType<InputField>().FirstOrDefault(f => f.gameObject.name == name);
            if (field == null) return $"no active input field named {name}";
            field.text = text;
            field.onEndEdit.Invoke(field.text);
            Frames(1);
            return null;
        }

        /// <summary>The screen point of a grid cell of the level being played.</summary>
        public Vector3? CellOnScreen(int x, int y)
        {
            var level = Find<LevelManager>();
            var camera = Camera.main;
            if (level == null || level.Grid == null || camera == null) return null;
            if (x < 0 || y < 0 || x >= level.Grid.Dimensions.x || y >= level.Grid.Dimensions.y) return null;
            var world = level.Grid.transform.TransformPoint(level.Grid.GetIndexLocation(new Vector2Int(x, y)));
            return camera.WorldToScreenPoint(world);
        }

        public string Tap(int x, int y) => Drag(x, y, x, y);

        /// <summary>A finger put down on one cell, moved cell by cell to the other, and lifted.</summary>
        public string Drag(int x1, int y1, int x2, int y2)
        {
            var start = CellOnScreen(x1, y1);
            var end = CellOnScreen(x2, y2);
            if (start == null || end == null) return "no such cell on the board";
            var steps = Mathf.Max(Mathf.Abs(x2 - x1), Mathf.Abs(y2 - y1));
            Touch(start.Value, TouchPhase.Began);
            for (var i = 1; i <= steps; i++)
                Touch(Vector3.Lerp(start.Value, end.Value, (float)i / steps), TouchPhase.Moved);
            // A finger rests a hair past where it stops; the game samples a point as the next move starts from it.
            var rest = end.Value + new Vector3(1f, 1f, 0f);
            if (steps > 0) Touch(rest, TouchPhase.Moved);
            Touch(rest, TouchPhase.Ended);
            Input.SetMouse(rest, false);
            Input.SetTouches();
            Frames(1);
            return null;
        }

        private void Touch(Vector3 position, TouchPhase phase)
        {
            Input.SetTouches(new Touch { fingerId = 0, position = position, phase = phase, tapCount = 1 });
            Input.SetMouse(position, phase != TouchPhase.Ended);
            Frames(1);
        }
    }
}
