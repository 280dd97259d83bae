/*
 * Publishes the serialized Canvas through the static Instance when this component awakes.
 */
using UnityEngine;

namespace Assets.Scripts.Core
{
    class GlobalCanvas : MonoBehaviour
    {
        [SerializeField]
        private Canvas _canvas;

        public static Canvas Instance { get; private set; }

        protected void Awake()
        {
            Instance = _canvas;
        }


    }
}
