/*
 * Runs the game: it switches the screens, keeps five static stats, deals letters turn by turn, and
 * handles eras, death and winning. Start wires the buttons, shows the start screen and deals a
 * first letter. Picking an aim on the choice screen opens the game panel and calls NextTurn.
 * During play, Update reads a swipe from SwipeManager to select one of the letter's options. On
 * release, ApplyOption adds that option's deltas to the stats and calls NextTurn. NextTurn checks
 * for a win and for death, draws the next letter from Database, advances the era every 20 turns
 * and picks the background state. IconManager reads the static stats each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public enum AimType
{
    Wealth,
    Population,
    Happiness,
    Environment,
    Influence
}

public class GameManager : MonoBehaviour
{
    public AimType aim;
    public GameObject start;
    public GameObject choice;
    public GameObject game;
    public GameObject note;
    public GameObject death;
    public Button startButton;
    public Button wealthButton;
    public Button populationButton;
    public Button happinessButton;
    public Button environmentButton;
    public Button influenceButton;
    public Text letterText;
    public Image letterImage;
    public Image flower;
    public Image money;
    /// <summary>
    /// Counts turns within the current era and is reduced by 20 when the era advances.
    /// </summary>
    public static int turnCounter;
    public Button noteButton;
    public Button backButton;
    public Button deathButton;
    public Text eraText;
    public static Letter current;
    /// <summary>
    /// era runs from 1 to 3. state is 0 for good, 1 for medium and 2 for bad, matching the columns
    /// of BackgroundManager's table.
    /// </summary>
    public static int era = 1;
    public static int state = 1;
    public Sprite endWealth;
    public Sprite endPopulation;
    public Sprite endHappiness;
    public Sprite endEnvironment;
    public Sprite endInfluence;
    public Sprite endWin;

    void Start()
    {
        startButton.GetComponent<Button>().onClick.AddListener(StartClicked);
        wealthButton.GetComponent<Button>().onClick.AddListener(WealthClicked);
        populationButton.GetComponent<Button>().onClick.AddListener(PopulationClicked);
        happinessButton.GetComponent<Button>().onClick.AddListener(HappinessClicked);
        environmentButton.GetComponent<Button>().onClick.AddListener(EnvironmentClicked);
        influenceButton.GetComponent<Button>().onClick.AddListener(InfluenceClicked);
        noteButton.GetComponent<Button>().onClick.AddListener(NoteButtonClicked);
        backButton.GetComponent<Button>().onClick.AddListener(BackButtonClicked);
        deathButton.GetComponent<Button>().onClick.AddListener(DeathButtonClicked);


        endWealth = Resources.Load<Sprite>("endWealth");
        endPopulation = Resources.Load<Sprite>("endPopulation");
        endHappiness = Resources.Load<Sprite>("endHappiness");
        endEnvironment = Resources.Load<Sprite>("endEnvironment");
        endInfluence = Resources.Load<Sprite>("endInfluence");
        endWin = Resources.Load<Sprite>("endWin");

        start.SetActive(true);
        choice.SetActive(false);
        game.SetActive(false);
        note.SetActive(false);
        death.SetActive(false);

        // The era-1 position of the note button, as fractions of the screen. The same position is
        // set again in DeathButtonClicked and Die.
        noteButton.transform.position = new Vector3(0.875f * Screen.width, 0.8203f * Screen.height, 0);

        // Deals a letter before any aim is chosen, which needs Database's Start to have loaded the
        // letters already. Choosing an aim calls NextTurn again, which draws a new letter and
        // increments turnCounter once more.
        NextTurn();
    }

    private void StartClicked()
    {
        start.SetActive(false);
        choice.SetActive(true);
        BackgroundManager.SetBackground(BackgroundType.Choice);
    }

    private void WealthClicked()
    {
        aim = AimType.Wealth;
        choice.SetActive(false);
        game.SetActive(true);
        BackgroundManager.SetBackground(BackgroundType.Game, era, state);
        NextTurn();
    }

    private void PopulationClicked()
    {
        aim = AimType.Population;
        choice.SetActive(false);
        game.SetActive(true);
        BackgroundManager.SetBackground(BackgroundType.Game, era, state);
        NextTurn();
    }

    private void HappinessClicked()
    {
        aim = AimType.Happiness;
        choice.SetActive(false);
        game.SetActive(true);
        BackgroundManager.SetBackground(BackgroundType.Game, era, state);
        NextTurn();
    }

    private void EnvironmentClicked()
    {
        aim = AimType.Environment;
        choice.SetActive(false);
        game.SetActive(true);
        BackgroundManager.SetBackground(BackgroundType.Game, era, state);
        NextTurn();
    }

    private void InfluenceClicked()
    {
        aim = AimType.Influence;
        choice.SetActive(false);
        game.SetActive(true);
        BackgroundManager.SetBackground(BackgroundType.Game, era, state);
        NextTurn();
    }

    public static float wealth;
    public static float population;
    public static float happiness;
    public static float environment;
    public static float influence;

    public Text option0;
    public Text option1;
    public Text option2;

    /// <summary>
    /// -1 means no option has been selected for the current letter.
    /// </summary>
    private int option = -1;

    private void ApplyOption(int option)
    {
        // Nothing happens for no selection or for an index past the letter's options; without a
        // valid option, no new turn starts.
        if (current.Options.Count <= option || option == -1)
        {
            return;
        }

        wealth += current.Options[option].Wealth;
        population += current.Options[option].Population;
        happiness += current.Options[option].Happiness;
        environment += current.Options[option].Environment;
        influence += current.Options[option].Influence;

        // Stats are clamped only at the top, and CheckDeath catches the low end on the next turn.
        // For example, wealth 95 plus an option of 10 becomes 100, which wins at once if the aim
        // is Wealth.
        if (wealth > 100)
        {
            wealth = 100;
        }

        if (happiness > 100)
        {
            happiness = 100;
        }


        if (influence > 100)
        {
            influence = 100;
        }

        if (environment > 100)
        {
            environment = 100;
        }

        if (population > 100)
        {
            population = 100;
        }

        // The flower and money icons show only while their stat is above 60.
        flower.gameObject.SetActive(environment > 60);
        money.gameObject.SetActive(wealth > 60);

        NextTurn();
    }

    private void NoteButtonClicked()
    {
        game.SetActive(false);
        note.SetActive(true);
        BackgroundManager.SetBackground(BackgroundType.Note);
    }

    private void BackButtonClicked()
    {
        note.SetActive(false);
        game.SetActive(true);
        BackgroundManager.SetBackground(BackgroundType.Game, era, state);
    }

    private void DeathButtonClicked()
    {
        death.SetActive(false);
        choice.SetActive(true);
        flower.gameObject.SetActive(false);
        money.gameObject.SetActive(false);
        wealth = 0f;
        population = 0f;
        happiness = 0f;
        environment = 0f;
        influence = 0f;
        era = 1;
        turnCounter = 0;
        noteButton.transform.position = new Vector3(0.875f * Screen.width, 0.8203f * Screen.height, 0);
    }

    private void NextTurn()
    {
        // A win needs the aimed stat to equal exactly 100. The clamp in ApplyOption makes this
        // reachable, because any sum at or above 100 becomes 100.
        if (wealth == 100 && aim == AimType.Wealth)
        {
            Win();
            return;
        }

        if (happiness == 100 && aim == AimType.Happiness)
        {
            Win();
            return;
        }

        if (influence == 100 && aim == AimType.Influence)
        {
            Win();
            return;
        }

        if (environment == 100 && aim == AimType.Environment)
        {
            Win();
            return;
        }

        if (population == 100 && aim == AimType.Population)
        {
            Win();
            return;
        }

        // Even when CheckDeath calls Die, NextTurn goes on. It deals a new letter for the reset
        // era 1 and raises turnCounter from 0 to 1.
        CheckDeath();
        current = Database.GetNext(era);
        letterText.text = current.Title + "," + Environment.NewLine + current.Text + Environment.NewLine + current.Question;

        turnCounter++;
        // The era advances after 20 turns in era 1 or 2; era 3 never advances. On the 20th turn of
        // era 1 the counter drops to 0 and era becomes 2.
        if (turnCounter >= 20 && era <= 2)
        {
            turnCounter -= 20;

            // The pre-increment means the switch sees the new era, which places the note button
            // for that era.
            switch (++era)
            {
                case 1:
                    noteButton.transform.position = new Vector3(0.875f * Screen.width, 0.8203f * Screen.height, 0);
                    break;
                case 2:
                    noteButton.transform.position = new Vector3(0.875f*Screen.width, 0.5f * Screen.height, 0);
                    break;
                case 3:
                    noteButton.transform.position = new Vector3(0.125f * Screen.width, 0.6f * Screen.height, 0);
                    break;
            }
            
        }

        option0.text = string.Empty;
        option1.text = string.Empty;
        option2.text = string.Empty;

        switch (era)
        {
            case 1:
                eraText.text = "Dorf (leicht)";
                break;
            case 2:
                eraText.text = "Stadt (mittel)";
                break;
            case 3:
                eraText.text = "Metropole (schwer)";
                break;
            default:
                break;
        }

        // A stat at or below -70 gives the bad state 2. If every stat is at least -20 and at least
        // one stat reaches 60, the state is good (0); otherwise it is medium (1). For example,
        // wealth 65 with the other stats at 0 gives 0, but wealth 65 with happiness -30 gives 1.
        if(wealth <= -70 || population <= -70 || environment <= -70 || happiness <= -70 || influence <= -70)
        {
            state = 2;
        }else if(wealth >= -20 && population >= -20 && environment >= -20 && happiness >= -20 && influence >= -20
            && (wealth >= 60 || population >= 60 || environment >= 60 || happiness >= 60 || influence >= 60))
        {
            state = 0;
        }else
        {
            state = 1;
        }
        // Called every turn, but BackgroundManager ignores the call unless era or state changed.
        BackgroundManager.SetBackground(BackgroundType.Game, era, state);

        option0.color = Color.gray;
        option1.color = Color.gray;
        option2.color = Color.gray;

        // Clears the selection so that the new letter starts with nothing chosen.
        option = -1;
    }

    private void CheckDeath()
    {
        // Die zeroes every stat, so any later check in this method sees 0. Only the first stat at
        // or below -100 counts, in the order wealth, population, happiness, environment,
        // influence, and it decides the ending sprite.
        if (wealth <= -100)
        {
            deathButton.image.sprite = endWealth;
            Die();
        }
        if (population <= -100)
        {
            deathButton.image.sprite = endPopulation;
            Die();
        }
        if (happiness <= -100)
        {
            deathButton.image.sprite = endHappiness;
            Die();
        }
        if (environment <= -100)
        {
            deathButton.image.sprite = endEnvironment;
            Die();
        }
        if (influence <= -100)
        {
            deathButton.image.sprite = endInfluence;
            Die();
        }
    }

    private void Die()
    {
        game.SetActive(false);
        note.SetActive(false);
        death.SetActive(true);

        // The stats, era and turn counter reset here, but state and the background keep their last
        // values until the next NextTurn.
        turnCounter = 0;
        wealth = 0;
        population = 0;
        happiness = 0;
        environment = 0;
        influence = 0;
        era = 1;
        noteButton.transform.position = new Vector3(0.875f * Screen.width, 0.8203f * Screen.height, 0);
    }

    private void Win()
    {
        // Win leaves the stats unchanged. The same end panel and button are used as for death, and
        // DeathButtonClicked resets everything before returning to the choice screen.
        BackgroundManager.SetBackground(BackgroundType.Win);
        game.SetActive(false);
        note.SetActive(false);
        death.SetActive(true);
        deathButton.image.sprite = endWin;
    }

    void Update()
    {
        if (SwipeManager.isMoving)
        {
            // Reads Options[0] and Options[1] without a check, so every letter needs at least two
            // options. The third option is shown only when the letter has one.
            option0.text = current.Options[0].Name;
            option1.text = current.Options[1].Name + " ";
            if (current.Options.Count > 2)
            {
                option2.text = current.Options[2].Name;
            }
        }
        else
        {
            option0.text = string.Empty;
            option1.text = string.Empty;
            option2.text = string.Empty;
        }

        // Selection counts only for drags that start below y 960, in screen pixels measured from
        // the bottom.
        if (SwipeManager.isMoving && SwipeManager.startPosition.y < 960)
        {
            // Thresholds are 200 pixels, and horizontal movement is tested first. A drag of (-250,
            // -300) selects option 0, not the downward option 2.
            if (SwipeManager.deltaTouch.x < -200)
            {
                option = 0;
                clicked = true;
                option0.color = Color.red;
                option1.color = Color.gray;
                option2.color = Color.gray;
            }
            else if (SwipeManager.deltaTouch.x > 200)
            {
                option = 1;
                clicked = true;
                option0.color = Color.gray;
                option1.color = Color.red;
                option2.color = Color.gray;
            }
            else if (SwipeManager.deltaTouch.y < -200)
            {
                option = 2;
                clicked = true;
                option0.color = Color.gray;
                option1.color = Color.gray;
                option2.color = Color.red;
            }

            // The letter and its image follow the drag, offset from their rest positions.
            letterText.rectTransform.position = new Vector3(SwipeManager.deltaTouch.x + 0.5f * Screen.width,
                                                            SwipeManager.deltaTouch.y + 0.2344f * Screen.height,
                                                            0);
            letterImage.rectTransform.position = new Vector3(SwipeManager.deltaTouch.x + 0.5f * Screen.width,
                                                             SwipeManager.deltaTouch.y + 0.25f * Screen.height,
                                                             0);
        }
        // On release, a selection made during the drag is applied once. Dragging back under 200
        // pixels before release keeps the earlier selection, because option is not cleared until
        // NextTurn.
        if (!SwipeManager.isPressing)
        {
            if (clicked)
            {
                clicked = false;
                ApplyOption(option);
            }
            letterText.rectTransform.position = new Vector3(0.5f * Screen.width,
                                                            0.2344f * Screen.height,
                                                            0);
            letterImage.rectTransform.position = new Vector3(0.5f * Screen.width,
                                                             0.25f * Screen.height,
                                                             0);
        }
    }

    /// <summary>
    /// Set whenever a drag selects an option, and cleared when that option is applied on release.
    /// </summary>
    private bool clicked = false;
}
