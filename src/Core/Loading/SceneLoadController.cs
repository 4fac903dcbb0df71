/*
 * Keeps one scene loader alive across scene loads. The first instance stores itself in Instance
 * and is marked DontDestroyOnLoad, and any later copy destroys its own GameObject.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BrateRex.Core.Loading
{
    /// <summary>
    /// Единственный загрузчик сцен (создаётся в StartMenu, переживает загрузки).
    /// </summary>
    public class SceneLoadController : MonoBehaviour
    {
        /// <summary>Текущий экземпляр.</summary>
        public static SceneLoadController Instance { get; private set; }

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        private void OnDestroy()
        {
            // Only the registered instance clears Instance, so a destroyed duplicate leaves it in
            // place.
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>Загружает сцену по имени.</summary>
        public void LoadScene(string sceneName)
        {
            SceneManager.LoadScene(sceneName);
        }
    }
}
