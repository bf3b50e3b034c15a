/*
 * Cross-fades a full-screen UI background between sprites chosen by screen type, era and state.
 * Start loads a three-by-three table of era and state sprites plus one shared note sprite, and it
 * finds two scene Images. SetBackground puts the new sprite on the second Image and raises a fade
 * flag. Update then fades the front Image's alpha to zero over half a second and copies the sprite
 * onto it. All state is static, so callers need no reference to the component, but SetBackground
 * needs Start to have run first.
 */
using UnityEngine;
using UnityEngine.UI;

public enum BackgroundType
{
    Start,
    Choice,
    Game,
    Note,
    Win
}

public class BackgroundManager : MonoBehaviour
{
    /// <summary>
    /// Indexed as [era - 1][state]. The loads in Start put the good sprite at state 0, medium at 1
    /// and bad at 2.
    /// </summary>
    public static Sprite[][] backgrounds;
    public static Sprite backgroundNote;

    public static Image background;
    public static Image background2;
    /// <summary>
    /// The last arguments passed to SetBackground, compared on each call. They begin as Start, 0
    /// and 0, so a first call of SetBackground(Start) changes nothing.
    /// </summary>
    private static BackgroundType lastType;
    private static int lastEra;
    private static int lastState;

    void Start()
    {
        backgrounds = new Sprite[3][];
        backgrounds[0] = new Sprite[3];
        backgrounds[0][0] = Resources.Load<Sprite>("era1good");
        backgrounds[0][1] = Resources.Load<Sprite>("era1medium");
        backgrounds[0][2] = Resources.Load<Sprite>("era1bad");
        backgrounds[1] = new Sprite[3];
        backgrounds[1][0] = Resources.Load<Sprite>("era2good");
        backgrounds[1][1] = Resources.Load<Sprite>("era2medium");
        backgrounds[1][2] = Resources.Load<Sprite>("era2bad");
        backgrounds[2] = new Sprite[3];
        backgrounds[2][0] = Resources.Load<Sprite>("era3good");
        backgrounds[2][1] = Resources.Load<Sprite>("era3medium");
        backgrounds[2][2] = Resources.Load<Sprite>("era3bad");

        backgroundNote = Resources.Load<Sprite>("backgroundLetter");

        background = GameObject.Find("Background").GetComponent<Image>();
        background2 = GameObject.Find("Background2").GetComponent<Image>();
        
    }

    public static void SetBackground(BackgroundType type, int era = 0, int state = 0)
    {
        // Identical requests are skipped, so a call made every turn with unchanged era and state
        // does not restart the fade.
        if (lastType != type || lastEra != era || lastState != state)
        {
            lastType = type;
            lastEra = era;
            lastState = state;
            isFading = true;

            switch (type)
            {
                // The Start case leaves background2 unchanged but still starts a fade, which ends
                // by copying background2's current sprite onto the front Image.
                case BackgroundType.Start:
                    break;
                case BackgroundType.Choice:
                    background2.sprite = backgroundNote;
                    break;
                case BackgroundType.Game:
                    // era is 1-based here: era 2 with state 0 reads backgrounds[1][0], the
                    // era2good sprite. An era outside 1 to 3 or a state outside 0 to 2 throws
                    // IndexOutOfRangeException.
                    background2.sprite = backgrounds[era - 1][state];
                    break;
                case BackgroundType.Note:
                    background2.sprite = backgroundNote;
                    break;
                case BackgroundType.Win:
                    background2.sprite = backgroundNote;
                    break;
            }
        }
    }

    private static bool isFading;
    private static float fade;


    void Update()
    {
        if (isFading)
        {
            // fade counts seconds since SetBackground raised isFading.
            fade += Time.deltaTime;

            if (fade >= 0.5f)
            {
                isFading = false;
                fade = 0;
                background.color = new Color(1, 1, 1, 1);
                // At 0.5 s the front Image takes the new sprite at full alpha, and background2 is
                // emptied for the next change.
                background.sprite = background2.sprite;
                background2.sprite = null;
            }
            else
            {
                // Alpha falls linearly from 1 to 0 over the half second; after 0.25 s it is 1 -
                // 0.5 = 0.5.
                background.color = new Color(1, 1, 1, 1 - fade * 2);
            }
        }
    }
}
