/*
 * Reloads the active scene by its build index, restarting the current level.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Helpers.QuickTools
{
    public class ReloadLevel : MonoBehaviour
    {
        public void RestartLevel()
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }

    }
}
