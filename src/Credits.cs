/*
 * Scrolls a text block of credit lines up the screen, then returns to the first scene. Start fills
 * the Text, starts the credits music and begins a fade in. Update raises the text 100 units a
 * second; once it has passed the top, or when the player clicks, ExitToMenu fades out and loads
 * scene 0.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.Core;
using UnityEngine;
using UnityEngine.UI;

public class Credits : MonoBehaviour
{
    /// <summary>
    /// Set on the first exit request, so repeated calls from Update or OnClick start only one
    /// coroutine.
    /// </summary>
    private bool _done;

    // Use this for initialization
    protected void Start()
    {
        var text = GetComponent<Text>();
        MusicController.Instance.PlayCredits();
        // Each string becomes one line; the empty entries make the blank lines that space the
        // sections apart.
        var strings = new[]
        {
            "\"A Horrible Night\"",
            string.Empty,
            "Global Game Jam 2015",
            string.Empty,

            string.Empty,string.Empty,
            "Programming",
            string.Empty,
            "Alex Moreau",
            "Sam Whitfield",
            string.Empty,string.Empty,string.Empty,
            "Background Art",
            string.Empty,
            "Jordan Pike",
            string.Empty,string.Empty,string.Empty,
            "Character Art",
            string.Empty,
            "Robin K.",
            string.Empty,string.Empty,string.Empty,
            "Additional Art",
            string.Empty,
            "Casey Lund",
            string.Empty,string.Empty,string.Empty,
            "Animation",
            string.Empty,
            "Alex Moreau",
            string.Empty,string.Empty,string.Empty,
            "Music",
            string.Empty,
            "Morgan Hale",
            string.Empty,string.Empty,string.Empty,
            "Writing",
            string.Empty,
            "Robin K.","Sam Whitfield",
            string.Empty,string.Empty,string.Empty,
            "Game Design",
            string.Empty,
            "Alex Moreau", "Sam Whitfield", 
            string.Empty, string.Empty, string.Empty,
            "Sound",
            string.Empty,
            "Jordan Pike",
            string.Empty,string.Empty,string.Empty,
            "Food",
            string.Empty,
            "Taylor Brook",
            string.Empty,string.Empty,string.Empty,
            "Copyright (c) 2015",
            string.Empty, string.Empty, string.Empty,
            "Follow us on Twitter:",
            string.Empty,
            "@robin_k @samwhit @morganhale @jpike @tbrook",
            "@amoreau @examplestudio @caseylund",
            string.Empty, string.Empty, string.Empty,
            "Thanks for playing!"
        };
        // Joins all lines with newlines; Aggregate needs a non-empty array, which this always is.
        text.text = strings.Aggregate((a, b) => a + "\n" + b);
        FadeController.Instance.FadeIn(3, true);
    }

    // Update is called once per frame
    protected void Update()
    {
        var pos = transform.localPosition;
        pos.y += Time.deltaTime * 100;
        transform.localPosition = pos;
        // The threshold grows with the text's height, so a longer block keeps scrolling until its
        // bottom has also passed the top.
        if (pos.y > 550 + GetComponent<RectTransform>().rect.height) {
            // Update keeps calling this on every later frame during the fade; _done makes those
            // calls do nothing.
            ExitToMenu();
        }
    }

    private void ExitToMenu() {
        if (!_done) {
            _done = true;
            StartCoroutine(GoToMenu());
        }
    }

    private IEnumerator GoToMenu() {
        FadeController.Instance.FadeOut(3);
        // Waits 3 seconds, matching the FadeOut argument, before the scene load.
        yield return new WaitForSeconds(3);
        Application.LoadLevel(0);
    }

    public void OnClick() {
        ExitToMenu();
    }
}
