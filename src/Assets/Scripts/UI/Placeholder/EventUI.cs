using System.Collections.Generic;
using Assets.Scripts.Player;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Placeholder {
    /// <summary>
    /// Shows an event's text with a button per option, the heroes' avatars and details, and the act
    /// title, which sits outside the event screen since it is shown while travelling.
    /// </summary>
    public class EventUI : MonoBehaviour, IEventUI {
        [SerializeField]
        private Text _text;

        [SerializeField]
        private Button _optionPrefab;

        [SerializeField]
        private Transform _optionsPanel;

        [SerializeField]
        private EventAvatar[] _avatars;

        [SerializeField]
        private Text _details;

        [SerializeField]
        private Text _actTitle;

        private readonly List<Button> _options = new List<Button>();
        private Mob _detailsMob;

        protected void Start() {
            GameCore.Instance.EventUI = this;
        }

        public void Clear() {
            _text.text = string.Empty;
            ClearOptions();
            HideDetails(_detailsMob);
            _actTitle.text = string.Empty;
        }

        private void ClearOptions() {
            foreach (var option in _options) {
                DestroyObject(option.gameObject);
            }
            _options.Clear();
        }

        /// <summary>
        /// Avatars left over are hidden.
        /// </summary>
        public void SetupAvatars(PlayerHero[] heroes) {
            for (var i = 0; i < _avatars.Length; i++) {
                _avatars[i].gameObject.SetActive(i < heroes.Length);
                if (i < heroes.Length) {
                    _avatars[i].GetComponent<Image>().color = Color.white;
                    _avatars[i].SetCharacter(this, heroes[i]);
                }
            }
        }

        public void ShowActTitle(string[] lines) {
            _actTitle.text = string.Join("\n", lines);
        }

        public void ShowText(string text) {
            _text.text = text;
        }

        public void ShowOptions(string[] labels, GameCore.OptionPicked picked) {
            ClearOptions();
            for (var i = 0; i < labels.Length; i++) {
                var n = i;
                var option = (Button) Instantiate(_optionPrefab);
                option.transform.SetParent(_optionsPanel, false);
                option.transform.localPosition = new Vector3(0, -40 * i, 0);
                option.GetComponent<Text>().text = labels[i];
                option.onClick.AddListener(() => picked(n));
                _options.Add(option);
            }
        }

        public void ShowDetails(Mob mob, float x) {
            _detailsMob = mob;
            _details.text = string.Format("{0}\nHealth {1}/{2}  Sanity {3}/{4}\nDamage {5}  Range {6}  Cooldown {7}s  Accuracy {8:0%}",
                mob.Name, mob.GetAttribute(MobAttribute.Health), mob.GetAttribute(MobAttribute.MaxHealth),
                mob.GetAttribute(MobAttribute.Sanity), mob.GetAttribute(MobAttribute.MaxSanity),
                mob.GetAttribute(MobAttribute.Damage), mob.GetAttribute(MobAttribute.Range),
                mob.GetAttribute(MobAttribute.Cooldown), mob.GetAttributeFloat(MobAttribute.Accuracy));
            var pos = _details.transform.position;
            _details.transform.position = new Vector3(x, pos.y, pos.z);
            _details.gameObject.SetActive(true);
        }

        /// <summary>
        /// Only hides the details when they are that mob's.
        /// </summary>
        public void HideDetails(Mob mob) {
            if (mob == _detailsMob) {
                _details.gameObject.SetActive(false);
                _detailsMob = null;
            }
        }
    }
}
