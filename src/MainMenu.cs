using Assets.Scripts.Core;
using UnityEngine;

/// <summary>
/// The title screen, level 0. Its Play button calls Play.
/// </summary>
public class MainMenu : MonoBehaviour
{
    protected void Start()
    {
        MusicController.Instance.PlayTitle();
    }

    public void Play()
    {
        MusicController.Instance.StartGame();
        Application.LoadLevel(1);
    }
}
