/*
 * Drives a UI bar by scaling its fill image and tinting its fill and border.
 */
using UnityEngine;
using UnityEngine.UI;

public class Bar : MonoBehaviour {
    [SerializeField]
    private Image _border;

    [SerializeField]
    private Image _bar;

    public void SetColour(Color bar, Color border)
    {
        _border.color = border;
        _bar.color = bar;
    }

    public void SetValue(float v, bool both = false)
    {
        // v scales only the width unless both is set; 0.5 gives a half-width fill.
        _bar.rectTransform.localScale = new Vector3(v, both ? v : 1, 1);
    }
}
