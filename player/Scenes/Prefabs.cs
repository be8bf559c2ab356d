// The prefabs of the game: those the code loads from Resources (registered under their paths) and
// those the Game scene's inspector fields point at. Built once per engine reset, never awakened.
using System.IO;
using System.Linq;
using Assets.Scripts.Game.Models.Blocks;
using Assets.Scripts.Game.Views.Blocks;
using Assets.Scripts.Game.Views.Blocks.Particles;
using Assets.Scripts.Game.Views.Levels.Row;
using Assets.Scripts.Game.Views.UI.Tutorial;
using Assets.Scripts.Helpers.Request;
using Assets.Scripts.Helpers.Spine;
using Spine.Unity;
using TMPro;
using UnityEngine;
using static Player.SceneKit;

namespace Player
{
    public static class Prefabs
    {
        public static GameObject ScoreText { get; private set; }
        public static GameObject ScoreParticle { get; private set; }
        public static GameObject Angel { get; private set; }
        public static GameObject Star { get; private set; }
        public static GameObject RowParticle { get; private set; }

        public static void Register()
        {
            // The block's animation names must exist in the Spine data the block uses.
            var block = EngineLoop.NewPrefab("SpineBlock", typeof(Block), typeof(SpineBlockView));
            var view = block.GetComponent<SpineBlockView>();
            view.PopAnimations = new[] { "Pop1", "Pop2" };
            view.WipeAnimationMids = new[] { "WipeMid1", "WipeMid2" };
            view.WipeAnimationSides = new[] { "WipeSide1", "WipeSide2", "WipeSide3" };
            view.WipeAnimationLeft = "WipeLeft";
            view.WipeAnimationRight = "WipeRight";
            Obj("Skeleton", block.transform, typeof(SkeletonAnimation), typeof(SpineColorSetter));
            var particles = Obj("Particles", block.transform, typeof(SpineBlockParticlesPlayer)).GetComponent<SpineBlockParticlesPlayer>();
            particles.StationaryAnimations = new[] { "Stationary" };
            particles.DirectionalAnimations = new[] { "Directional" };
            Obj("Text", block.transform, typeof(TextMeshPro)).SetActive(false);
            // The path is the key under which Resources loads the prefab, so it must match the
            // path the game code asks for.
            Add("Game/SpineBlock", block);

            // StarView: the first SpriteRenderer is the star, its first child the glow.
            Star = EngineLoop.NewPrefab("Star");
            var sprite = Obj("Sprite", Star.transform, typeof(SpriteRenderer));
            Obj("Glow", sprite.transform, typeof(SpriteRenderer));
            Obj("Particles", Star.transform, typeof(ParticleSystem));
            Add("Game/Star", Star);

            RowParticle = EngineLoop.NewPrefab("RowParticle", typeof(RowSpineParticlePlayer));
            Obj("Skeleton", RowParticle.transform, typeof(SkeletonAnimation));
            Add("Game/RowParticle", RowParticle);

            Resources.Register("Game/Material/GridBlocked", new Material((Shader)null) { name = "GridBlocked" });
            Resources.Register("Game/Material/BlinkingGridBlocked", new Material((Shader)null) { name = "BlinkingGridBlocked" });

            // TutorialController reads the renderer of the animation's root object.
            var animation = EngineLoop.NewPrefab("TutorialAnimation", typeof(SkeletonAnimation), typeof(TutorialAnimation));
            // Enum.GetNames returns the names in value order, so index i here matches the enum
            // member at position i. Entry 0 is left empty and the rest carry the member names.
            Set(animation.GetComponent<TutorialAnimation>(), "_animations",
                System.Enum.GetNames(typeof(TutorialAnimationType)).Select((n, i) => i == 0 ? "" : n).ToArray());
            Add("TutorialPrefabs/TutorialAnimation", animation);

            Add("TutorialPrefabs/BlockGhost",
                EngineLoop.NewPrefab("BlockGhost", typeof(SkeletonAnimation), typeof(SpineColorSetter), typeof(TutorialBlockGhost)));

            var textBox = EngineLoop.NewPrefab("TutorialTextBox", typeof(SkeletonAnimation), typeof(TutorialTextBox));
            var bubble = Obj("Bubble", textBox.transform);
            Set(textBox.GetComponent<TutorialTextBox>(), "_text", Obj("Text", bubble.transform, typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>());
            Set(textBox.GetComponent<TutorialTextBox>(), "_thumbsUp", Obj("ThumbsUp", textBox.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());
            Add("TutorialPrefabs/TutorialTextBox", textBox);

            var pointer = EngineLoop.NewPrefab("TutorialMultiCellPointer", typeof(TutorialMultiCellPointer));
            Obj("Pointer", pointer.transform, typeof(SpriteRenderer));
            Add("TutorialPrefabs/TutorialMultiCellPointer", pointer);

            // The text assets of Assets/Resources, copied beside the game's assembly.
            var resources = Path.GetDirectoryName(typeof(GameConfigManager).Assembly.Location);
            Resources.Register("GameConfig", new TextAsset(File.ReadAllText(Path.Combine(resources, "GameConfig.json"))) { name = "GameConfig" });

            ScoreText = EngineLoop.NewPrefab("ScoreText", typeof(TextMeshPro));
            ScoreParticle = EngineLoop.NewPrefab("ScoreParticle", typeof(SpriteRenderer), typeof(ScoreParticleView));
            Set(ScoreParticle.GetComponent<ScoreParticleView>(), "_bodyRenderer", ScoreParticle.GetComponent<SpriteRenderer>());
            // Angel is reached only through this property and is never registered under a path.
            Angel = EngineLoop.NewPrefab("Angel", typeof(RectTransform));
            Obj("Skeleton", Angel.transform, typeof(SkeletonGraphic), typeof(SpineColorSetter));
            Blank.Fill(Angel);
        }

        /// <summary>
        /// Every prefab registered through here is filled before Resources can hand it out.
        /// </summary>
        private static void Add(string path, GameObject prefab)
        {
            Blank.Fill(prefab);
            Resources.Register(path, prefab);
        }
    }
}
