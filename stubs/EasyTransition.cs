// Stand-in for EasyTransition, an asset-store package that no registry serves. A transition raises
// its cut point after the delay and a cover frame (loading the scene there, if it names one), then
// its end a frame later. The manager lives across scene loads.
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace EasyTransition
{
    public class TransitionSettings : ScriptableObject { }

    public class TransitionManager : MonoBehaviour
    {
        static TransitionManager instance;
        public UnityAction onTransitionCutPointReached;
        public UnityAction onTransitionEnd;

        public static TransitionManager Instance()
        {
            if (instance == null)
            {
                instance = new GameObject("TransitionManager").AddComponent<TransitionManager>();
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }

        public void Transition(string sceneName, TransitionSettings transition, float startDelay)
            => StartCoroutine(Run(sceneName, startDelay));

        public void Transition(TransitionSettings transition, float startDelay)
            => StartCoroutine(Run(null, startDelay));

        IEnumerator Run(string sceneName, float delay)
        {
            for (float t = delay; t > 0; t -= Time.deltaTime) yield return null;
            yield return null;
            onTransitionCutPointReached?.Invoke();
            if (sceneName != null) SceneManager.LoadScene(sceneName);
            yield return null;
            onTransitionEnd?.Invoke();
        }
    }
}
