using Assets.Scripts.Events;
using UnityEngine;

/// <summary>
/// The travel screen: the act's backdrop, the speed of everything that travels under it, and the
/// inn that the caravan stops at.
/// </summary>
public class TravelController : MonoBehaviour
{
    [SerializeField]
    private ScrollingSprite _innPrefab;

    private float _multiplier = 1f;
    private float _target = 1f;
    private float _rate;

    public int CurrentAct { get; private set; }

    public void SetAct(Act act)
    {
        CurrentAct = (int)act;
        foreach (var bg in GetComponentsInChildren<ScrollingBg>())
            bg.CreateSprites(CurrentAct, false);
    }

    /// <summary>
    /// Brings every travelling thing to full speed over t seconds.
    /// </summary>
    public void Travel(float t)
    {
        ChangeSpeed(1f, t);
    }

    public void Stop(float t)
    {
        ChangeSpeed(0f, t);
    }

    private void ChangeSpeed(float target, float t)
    {
        _target = target;
        _rate = t > 0f ? 1f / t : 0f;
        if (t <= 0f)
            SetMultiplier(target);
    }

    protected void Update()
    {
        if (_multiplier != _target)
            SetMultiplier(Mathf.MoveTowards(_multiplier, _target, Time.deltaTime * _rate));
    }

    private void SetMultiplier(float multiplier)
    {
        _multiplier = multiplier;
        foreach (var thing in GetComponentsInChildren<TravellingThing>())
            thing.SetMultiplier(multiplier);
    }

    /// <summary>
    /// The inn comes in at the right edge of the view; the caravan stops there and the action runs.
    /// </summary>
    public void SpawnInn(System.Action action)
    {
        var inn = (ScrollingSprite)Instantiate(_innPrefab);
        inn.transform.SetParent(transform, false);
        var cam = Camera.main;
        var edge = cam.orthographicSize * cam.aspect + inn.GetComponent<SpriteRenderer>().bounds.size.x / 2;
        inn.transform.localPosition = new Vector3(edge, inn.transform.localPosition.y, 0f);
        inn.isEvent = true;
        inn.action = action;
        inn.SetMultiplier(_multiplier);
    }
}
