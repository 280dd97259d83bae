/*
 * Keeps one persistent music player for the whole game and switches its clip by act or battle. The
 * first instance survives scene loads and any later one destroys its own object. Play restarts the
 * AudioSource only for a new clip, and StartBattle remembers the clip that was playing so
 * EndBattle can return to it.
 */
using UnityEngine;
using Assets.Scripts.Events;

namespace Assets.Scripts.Core
{
    class MusicController : MonoBehaviour
    {
        [SerializeField]
        private AudioClip _act1;
        [SerializeField]
        private AudioClip _act2;
        [SerializeField]
        private AudioClip _act3;
        [SerializeField]
        private AudioClip _battle;
        [SerializeField]
        private AudioClip _finalBattle;

        /// <summary>
        /// Taken from this object on Awake; only the kept instance sets it.
        /// </summary>
        private AudioSource _source;

        private AudioClip _playing;
        private AudioClip _previous;

        public static MusicController Instance { get; private set; }

        protected void Awake()
        {
            if (Instance != null)
            {
                DestroyObject(gameObject);
            }
            else
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
                _source = GetComponent<AudioSource>();
            }
        }

        /// <summary>
        /// Act values not listed, such as Prologue, leave the current music unchanged.
        /// </summary>
        public void SetAct(Act act)
        {
            switch (act)
            {
                case Act.Act_1:
                    Play(_act1);
                    break;
                case Act.Act_2:
                    Play(_act2);
                    break;
                case Act.Act_3:
                case Act.Epilogue:
                    Play(_act3);
                    break;
            }
        }

        public void Play(AudioClip clip)
        {
            // Requesting the clip already playing does nothing, so it isn't restarted from the
            // start.
            if (_playing != clip)
            {
                _playing = clip;
                _source.clip = clip;
                _source.Play();
            }
        }

        public void PlayTitle()
        {
            Play(_act3);
        }

        public void PlayCredits()
        {
            Play(_act1);
        }

        public void StartGame()
        {
            Play(_act1);
        }

        public void StartBattle(bool final)
        {
            _previous = _playing;
            Play(final ? _finalBattle : _battle);
        }

        public void EndBattle()
        {
            // The earlier clip starts over from its beginning, since the battle clip is the one
            // tracked as playing.
            Play(_previous);
        }
    }
}
