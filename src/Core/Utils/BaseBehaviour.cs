using UnityEngine;

namespace Core.Utils
{
    /// <summary>
    /// The engine messages as virtual methods, so subclasses extend them through base calls.
    /// </summary>
    public class BaseBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void Update()
        {
        }

        protected virtual void OnDestroy()
        {
        }
    }
}
