/*
 * Sends score particles from cleared rows to the score display. Each child of the positions parent
 * marks one particle's spread point. Particles spawn at a common origin, fly out to those points,
 * then travel to the score display, where each is recycled and adds its share of the points in its
 * current colour. Rows-cleared events supply the origin and the total.
 */
using System.Linq;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Game.Views.UI.GameUI;
using Assets.Scripts.Helpers.Pool;
using DG.Tweening;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Game.Views.Levels.Row
{
    public class ScoreSparklesView : MonoBehaviour
    {
        private static readonly Vector2 ScoreTargetRandomization = new Vector2(0.2f, 0.2f);
        private const float InitialSpreadDuration = 0.2f;
        private const float InitialSpreadDelayMax = 0.2f;
        private const float MovementMaxDelay = 0.5f;
        private const float TargetReachDuration = 1f;
        
        [SerializeField]
        private Transform _particleRelativePositionsParent;
        [SerializeField]
        private GameObject _scoreParticlePrefab;
        
        private IPoolManager _poolManager;
        private LevelManager _levelManager;
        private ScoreDisplayView _scoreDisplayView;

        [Inject]
        public void Initialize(IPoolManager poolManager, LevelManager levelManager, ScoreDisplayView scoreDisplayView)
        {
            _poolManager = poolManager;
            _levelManager = levelManager;
            _scoreDisplayView = scoreDisplayView;

            _levelManager.OnRowsCleared += rowsInfo =>
            {
                // The origin is the middle column (x 5 at width 10) at the cleared rows' average
                // row, rounded: rows 3 and 6 average 4.5, which Mathf.RoundToInt rounds to 4.
                double averageY = rowsInfo.Rows.Average(row => row.Y);
                Vector2 average = _levelManager.Grid.GetIndexLocation(new Vector2Int(_levelManager.Grid.Dimensions.x / 2, Mathf.RoundToInt((float) averageY)));
                GenerateSparkles(average, GameRules.CalculateRowPoints(rowsInfo).Sum());
            };
        }

        private void OnDrawGizmos()
        {
            if (!_particleRelativePositionsParent)
            {
                return;
            }
            
            Gizmos.color = Color.yellow;
            foreach (Transform t in _particleRelativePositionsParent)
            {
                Gizmos.DrawSphere(t.position, 0.1f);
            }
        }
        
        public void GenerateSparkles(Vector2 position, int totalPoints)
        {
            int numSparkles = _particleRelativePositionsParent.childCount;
            Vector2 scoreDisplayPosition = _scoreDisplayView.Center;
            
            // Moving the parent and spinning it randomly about z repositions all spread points at
            // once, so the pattern's orientation changes with each clear.
            _particleRelativePositionsParent.position = position;
            _particleRelativePositionsParent.localEulerAngles = new Vector3(0, 0, Random.Range(0, 360f));
            // Points are split evenly as a float, so 100 points over 12 particles give 8.33 each.
            // With no children, no particle spawns and nothing is added.
            float scorePerParticle = (float) totalPoints / numSparkles;

            int i = 0;
            // Particles are ordered by distance to the score display's transform, nearest first,
            // so nearer ones set off sooner.
            foreach (Transform endTransform in _particleRelativePositionsParent.Cast<Transform>().OrderBy(t => (t.position - _scoreDisplayView.transform.position).sqrMagnitude))
            {
                ScoreParticleView scoreParticle = _poolManager.Spawn(_scoreParticlePrefab, transform).GetComponent<ScoreParticleView>();
                scoreParticle.Init();
                scoreParticle.transform.position = _particleRelativePositionsParent.position;
                // The spread is a relative move from the origin to the child's point over 0.2 s,
                // after a random delay of up to 0.2 s; SetUpdate(true) lets it run regardless of
                // time scale.
                scoreParticle.transform.DOMove(endTransform.position - scoreParticle.transform.position, InitialSpreadDuration).SetRelative().SetDelay(Random.Range(0f, InitialSpreadDelayMax)).SetUpdate(true);

                Vector2 individualScoreDestination = scoreDisplayPosition + new Vector2(Random.Range(-ScoreTargetRandomization.x, ScoreTargetRandomization.x), Random.Range(-ScoreTargetRandomization.y, ScoreTargetRandomization.y));
                // The trip to the display takes 1 s and starts after (i + 1) / n × 0.5 s: with 10
                // particles, that is 0.05 s for the first and 0.5 s for the last.
                scoreParticle.transform.DOMove(individualScoreDestination, TargetReachDuration).SetDelay((i + 1f) / numSparkles * MovementMaxDelay).SetUpdate(true).OnComplete(() =>
                {
                    _poolManager.Recycle(scoreParticle.gameObject);
                    _scoreDisplayView.AddScoreWithColorAndPop(scorePerParticle, scoreParticle.CurrentColor);
                });
                i++;
            }
        }
    }
}
