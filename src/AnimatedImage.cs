/*
 * Cycles a UI Image through _images, advancing one frame each time _frameLen seconds count down;
 * adding _frameLen back to _time keeps the overshoot, so frame timing doesn't drift.
 */
using UnityEngine;

public class AnimatedImage : MonoBehaviour
{
    [SerializeField]
    private Sprite[] _images;

    [SerializeField]
    private float _frameLen;

    private int _frameN;
    private float _time;

    protected void Update()
    {
        _time -= Time.deltaTime;

        if (_time <= 0)
        {
            _time += _frameLen;
            NextFrame();
        }
    }

    void NextFrame()
    {
        _frameN = (_frameN + 1) % _images.Length;
        GetComponent<UnityEngine.UI.Image>().sprite = _images[_frameN];
    }
}
