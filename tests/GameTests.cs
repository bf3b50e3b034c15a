// Plays the game through the player's scene, frames and input. The code keeps static state, so all
// tests stand in this one class, which xunit runs one test at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test gets a new instance, whose constructor wipes the scene and the scripts' statics and
/// builds the scene again. Tests often write GameManager's statics directly, such as the ratings,
/// turnCounter, era or the current letter, then act only through player commands and check the
/// statics and the UI objects. Letter and Effect build letters with known effects. Swipe drags the
/// mouse from a fixed point, so an offset reads as the drag distance.
/// </summary>
public class GameTests
{
    private readonly GameManager game;

    public GameTests()
    {
        // A fresh start of the program: an empty scene, no touch held, and the scripts' static
        // fields at their first values (era and state 1, the rest their defaults).
        GameObject.all.Clear();
        Input.touches = new Touch[0];
        foreach (Type type in new[] { typeof(GameManager), typeof(BackgroundManager), typeof(SwipeManager) })
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // For a numeric field, such as a rating, SetValue with null stores the type's
                // default of zero, so this one call clears references and numbers alike.
                field.SetValue(null, null);
            }
        }
        // These come after the loop, which has just cleared them along with the rest.
        GameManager.era = 1;
        GameManager.state = 1;
        // Build ends with a frame, so every behaviour's Start has run before a test acts.
        game = Player.Build();
    }

    /// <summary>
    /// The screen text and error messages that Player.Do returns are dropped, so a mistyped command
    /// or a click on a hidden button does not fail a test by itself; only the assertions do.
    /// </summary>
    private static void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Player.Do(command);
        }
    }

    /// <summary>
    /// Three mouse frames: press at (540, 400), drag by the offset, release. Swipe(-300, 0), for
    /// example, ends at (240, 400). A negative y moves down the screen. The constructor clears all
    /// touches, so "move" and "release" take the mouse path.
    /// </summary>
    private static void Swipe(int x, int y) => Do("press 540 400", $"move {540 + x} {400 + y}", "release");

    /// <summary>
    /// The options keep the given order; the tests expect a left swipe to pick index 0, a right
    /// swipe index 1 and a down swipe index 2.
    /// </summary>
    private static Letter Letter(params Option[] options) => new Letter { Title = "Test", Text = "", Question = "", Options = options.ToList() };

    /// <summary>
    /// Every rating defaults to 0, so Effect() gives an option that changes nothing.
    /// </summary>
    private static Option Effect(float wealth = 0, float population = 0, float happiness = 0, float environment = 0, float influence = 0)
    {
        return new Option { Name = "Test", Wealth = wealth, Population = population, Happiness = happiness, Environment = environment, Influence = influence };
    }

    /// <summary>
    /// Same order as Effect's parameters, so an expected array can be written in that order.
    /// </summary>
    private static float[] Ratings() => new[] { GameManager.wealth, GameManager.population, GameManager.happiness, GameManager.environment, GameManager.influence };

    private static string Background() => BackgroundManager.background.sprite?.name;

    [Fact]
    public void StartShowsTheTitleScreenWithAFirstLetter()
    {
        // Eight frames, enough for the start screen to settle.
        Do("wait 0.5");

        Assert.True(game.start.activeSelf);
        Assert.False(game.choice.activeSelf || game.game.activeSelf || game.note.activeSelf || game.death.activeSelf);
        Assert.Equal("era1medium", Background());
        Assert.All(BackgroundManager.backgrounds.SelectMany(era => era), Assert.NotNull);
        Assert.Equal("backgroundLetter", BackgroundManager.backgroundNote.name);
        Letter letter = GameManager.current;
        // The letter text is the title and a comma, then the text and the question, each on its
        // own line.
        Assert.Equal(letter.Title + "," + Environment.NewLine + letter.Text + Environment.NewLine + letter.Question, game.letterText.text);
    }

    [Fact]
    public void StartButtonShowsTheGoalChoiceOverTheLetterSprite()
    {
        Do("click startButton", "wait 0.5");

        Assert.False(game.start.activeSelf);
        Assert.True(game.choice.activeSelf);
        Assert.Equal("backgroundLetter", Background());
    }

    [Theory]
    [InlineData("wealthButton", AimType.Wealth)]
    [InlineData("populationButton", AimType.Population)]
    [InlineData("happinessButton", AimType.Happiness)]
    [InlineData("environmentButton", AimType.Environment)]
    [InlineData("influenceButton", AimType.Influence)]
    public void PickingAGoalShowsTheGameInTheVillage(string button, AimType aim)
    {
        Do("click startButton", "click " + button, "wait 0.5");

        Assert.Equal(aim, game.aim);
        Assert.False(game.choice.activeSelf);
        Assert.True(game.game.activeSelf);
        Assert.Equal("Dorf (leicht)", game.eraText.text);
        Assert.StartsWith(GameManager.current.Title + ",", game.letterText.text);
        Assert.Equal("era1medium", Background());
    }

    [Fact]
    public void SwipingLeftWithTheMouseAndRightWithATouchAppliesTheOptions()
    {
        Do("click startButton", "click wealthButton");
        Option left = GameManager.current.Options[0];
        // From 540 to 300 the letter's x follows the pointer to 300, and the left label turns red.
        Do("press 540 400", "move 300 400");
        Assert.Equal(left.Name, game.option0.text);
        Assert.Equal(Color.red, game.option0.color);
        Assert.Equal(300, game.letterText.rectTransform.position.x);
        Do("release");
        Option right = GameManager.current.Options[1];
        // The same drag by touch: "touch" starts the touch and "move" sets its first touch to
        // Moved.
        Do("touch 540 400", "move 800 400");
        Assert.Equal(Color.red, game.option1.color);
        Do("release");

        Assert.Equal(new[] { left.Wealth + right.Wealth, left.Population + right.Population, left.Happiness + right.Happiness,
            left.Environment + right.Environment, left.Influence + right.Influence }, Ratings());
        // A goal pick leaves turnCounter at 2 (see the next test), and each of the two answers
        // adds one: 2 + 2 = 4.
        Assert.Equal(4, GameManager.turnCounter);
        Assert.Equal(540, game.letterText.rectTransform.position.x);
    }

    [Fact]
    public void ATapAShortDragOrADownSwipeOnTwoOptionsChangesNothing()
    {
        Do("click startButton", "click wealthButton");
        GameManager.current = Letter(Effect(wealth: 1), Effect(wealth: 2));
        // A tap, a 200-pixel drag to the left, and a 300-pixel drag down with no third option.
        // None of them may change a rating or the turn.
        Do("press 540 400", "release");
        Swipe(-200, 0);
        Swipe(0, -300);

        Assert.Equal(new float[5], Ratings());
        Assert.Equal(2, GameManager.turnCounter);
    }

    [Fact]
    public void OptionLabelsShowOnceADragPassesTenPixels()
    {
        // From (540, 400) to (546, 408) the drag is exactly 10 pixels (6 by 8), and no label
        // shows. At (546, 409) it is √117, about 10.8, so the label must appear. The same holds
        // for a touch.
        Do("click startButton", "click wealthButton", "press 540 400", "move 546 408");
        Assert.Equal("", game.option0.text);
        Do("move 546 409");
        Assert.Equal(GameManager.current.Options[0].Name, game.option0.text);
        Do("release", "touch 540 400", "move 546 408");
        Assert.Equal("", game.option0.text);
        Do("move 546 409");
        Assert.Equal(GameManager.current.Options[0].Name, game.option0.text);
    }

    [Theory]
    [InlineData(0, -201, 2)]
    [InlineData(201, -300, 1)]
    public void ASwipeDownPicksTheThirdOptionAfterTheSidesAreTested(int x, int y, int picked)
    {
        Do("click startButton", "click wealthButton");
        GameManager.current = Letter(Effect(wealth: 10), Effect(wealth: 11), Effect(wealth: 12));
        Swipe(x, y);

        Assert.Equal(10 + picked, GameManager.wealth);
    }

    [Fact]
    public void ASwipeFromY960UpDoesNotAnswer()
    {
        // The press starts at y 960, half the 1920 height. The label still shows, grey rather than
        // red, but the release must not answer.
        Do("click startButton", "click wealthButton", "press 540 960", "move 100 960");
        Assert.Equal(GameManager.current.Options[0].Name, game.option0.text);
        Assert.Equal(Color.gray, game.option0.color);
        Do("release");

        Assert.Equal(new float[5], Ratings());
        Assert.Equal(2, GameManager.turnCounter);
    }

    [Fact]
    public void RatingsAreCappedAtHundred()
    {
        Do("click startButton", "click wealthButton");
        // 100.5 on every rating is expected to end at exactly 100.
        GameManager.current = Letter(Effect(100.5f, 100.5f, 100.5f, 100.5f, 100.5f), Effect());
        Swipe(-300, 0);

        Assert.Equal(new float[] { 100, 100, 100, 100, 100 }, Ratings());
    }

    [Fact]
    public void TheFlowerAndMoneyIconsShowAboveSixty()
    {
        Do("click startButton", "click wealthButton");
        // Wealth 61 shows the money and environment 60 does not show the flower. The next letter
        // brings wealth down to 60, which hides the money, and environment up to 61, which shows
        // the flower. Both icons need a value above 60.
        GameManager.current = Letter(Effect(wealth: 61, environment: 60), Effect());
        Swipe(-300, 0);
        Assert.True(game.money.gameObject.activeSelf);
        Assert.False(game.flower.gameObject.activeSelf);
        GameManager.current = Letter(Effect(wealth: -1, environment: 1), Effect());
        Swipe(-300, 0);

        Assert.False(game.money.gameObject.activeSelf);
        Assert.True(game.flower.gameObject.activeSelf);
    }

    [Fact]
    public void RatingBarsFillToRatingPlusHundredOverTwoHundred()
    {
        GameManager.wealth = 20;
        GameManager.population = -50;
        GameManager.happiness = 100;
        GameManager.environment = 40;
        GameManager.influence = -100;
        // One frame, so IconManager applies ratings that were written straight into the statics.
        // The expected fills are (20+100)/200 = 0.6, (-50+100)/200 = 0.25, (100+100)/200 = 1,
        // (40+100)/200 = 0.7 and (-100+100)/200 = 0.
        Do("wait 0");

        IconManager icons = game.GetComponent<IconManager>();
        Assert.Equal(new[] { 0.6f, 0.25f, 1f, 0.7f, 0f }, new[] { icons.wealthFull.fillAmount, icons.populationFull.fillAmount,
            icons.happinessFull.fillAmount, icons.enviormentFull.fillAmount, icons.influenceFull.fillAmount });
    }

    [Fact]
    public void TheBackgroundCrossFadesToTheVillagesConditionInHalfASecond()
    {
        Do("click startButton", "click wealthButton", "wait 0.5");
        GameManager.current = Letter(Effect(influence: -70), Effect());
        Swipe(-300, 0);
        // After four of the eight frames the new sprite waits in background2 and background is
        // half faded. After all eight, background holds it at full alpha and background2 is empty.
        Do("wait 0.25");
        Assert.Equal("era1bad", BackgroundManager.background2.sprite.name);
        Assert.Equal(0.5f, BackgroundManager.background.color.a);
        Do("wait 0.25");

        Assert.Equal("era1bad", Background());
        Assert.Equal(1f, BackgroundManager.background.color.a);
        Assert.Null(BackgroundManager.background2.sprite);
    }

    [Theory]
    [InlineData(-70, 0, 0, 0, 90, "era1bad")]
    [InlineData(0, -20, 0, 60, 0, "era1good")]
    [InlineData(0, 0, -21, 60, 0, "era1medium")]
    [InlineData(0, 0, 0, 59, 0, "era1medium")]
    public void TheVillagesConditionPicksTheEraBackground(float wealth, float population, float happiness, float environment, float influence, string sprite)
    {
        Do("click startButton", "click wealthButton", "wait 0.5");
        GameManager.current = Letter(Effect(wealth, population, happiness, environment, influence), Effect());
        Swipe(-300, 0);
        Do("wait 0.5");

        Assert.Equal(sprite, Background());
    }

    [Fact]
    public void EveryTwentyTurnsTheEraAdvancesAndTheNoteButtonMoves()
    {
        Do("click startButton", "click wealthButton");
        // At 19, one answer makes 20 and should move to era 2. With the screen at 1080 by 1920,
        // the expected button spot (945, 960) is 0.875 of the width and half the height.
        GameManager.turnCounter = 19;
        Swipe(-300, 0);
        Assert.Equal("Stadt (mittel)", game.eraText.text);
        Assert.Equal(new Vector3(945, 960, 0), game.noteButton.transform.position);
        Swipe(-300, 0);
        // The next letter must come from the shared bucket (Era 0) or from era 2's own.
        Assert.Contains(GameManager.current.Era, new[] { 0, 2 });
        GameManager.turnCounter = 19;
        Swipe(-300, 0);

        Assert.Equal("Metropole (schwer)", game.eraText.text);
        // 135 and 1152 are 0.125 of the width and 0.6 of the height.
        Assert.Equal(new Vector3(135, 1152, 0), game.noteButton.transform.position);
    }

    [Fact]
    public void SurplusTurnsCarryOverAndTheEraStopsAtThree()
    {
        Do("click startButton", "click wealthButton");
        // 24 plus one answer is 25; the era advances and the 5 turns over 20 carry over.
        GameManager.turnCounter = 24;
        Swipe(-300, 0);
        Assert.Equal(2, GameManager.era);
        Assert.Equal(5, GameManager.turnCounter);
        GameManager.era = 3;
        // At era 3, 19 plus one answer stays at 20 and the era stays at 3.
        GameManager.turnCounter = 19;
        Swipe(-300, 0);

        Assert.Equal(3, GameManager.era);
        Assert.Equal(20, GameManager.turnCounter);
    }

    [Fact]
    public void EachEraDrawsEveryLetterOfTheSharedBucketAndItsOwn()
    {
        LetterManager letters = JsonConvert.DeserializeObject<LetterManager>(Resources.Load<TextAsset>("letters").text);
        List<Letter> all = letters.Letters;
        letters.Sort();

        for (int era = 1; era <= 3; era++)
        {
            // Five hundred random draws per era must, between them, give every letter whose Era is
            // 0 or that era, and no other.
            IEnumerable<string> drawn = Enumerable.Range(0, 500).Select(_ => letters.GetNext(era).Text).Distinct();
            Assert.Equal(all.Where(l => l.Era == 0 || l.Era == era).Select(l => l.Text).OrderBy(t => t), drawn.OrderBy(t => t));
        }
    }

    [Fact]
    public void SortThrowsOnALetterOutsideTheEraBuckets()
    {
        LetterManager letters = new LetterManager { Letters = new List<Letter> { new Letter { Era = 5 } } };

        // Era 5 is neither the shared bucket nor one of eras 1 to 3.
        Assert.Throws<KeyNotFoundException>(letters.Sort);
    }

    [Fact]
    public void TheNoteOpensOverTheLetterSpriteAndBackReturnsToTheVillagesCondition()
    {
        // Set before the game starts, so the village is in bad condition when the note closes.
        GameManager.wealth = -80;
        Do("click startButton", "click wealthButton", "click noteButton", "wait 0.5");
        Assert.True(game.note.activeSelf);
        Assert.False(game.game.activeSelf);
        Assert.Equal("backgroundLetter", Background());
        Do("click backButton", "wait 0.5");

        Assert.False(game.note.activeSelf);
        Assert.True(game.game.activeSelf);
        Assert.Equal("era1bad", Background());
    }

    [Theory]
    [InlineData(-100, 0, 0, 0, 0, "endWealth")]
    [InlineData(0, -100, 0, 0, 0, "endPopulation")]
    [InlineData(0, 0, -100, 0, 0, "endHappiness")]
    [InlineData(0, 0, 0, -100, 0, "endEnvironment")]
    [InlineData(0, 0, 0, 0, -101, "endInfluence")]
    public void ARatingAtMinusHundredLosesWithItsEndImage(float wealth, float population, float happiness, float environment, float influence, string image)
    {
        Do("click startButton", "click wealthButton");
        // This makes the losing answer also the twentieth turn, yet the era must stay at 1, with
        // every rating back at zero.
        GameManager.turnCounter = 19;
        GameManager.current = Letter(Effect(wealth, population, happiness, environment, influence), Effect());
        Swipe(-300, 0);
        Assert.True(game.death.activeSelf);
        Assert.False(game.game.activeSelf);
        Assert.Equal(image, game.deathButton.image.sprite.name);
        Assert.Equal(new float[5], Ratings());
        Assert.Equal(1, GameManager.era);
        Do("click deathButton");

        Assert.True(game.choice.activeSelf);
        Assert.False(game.death.activeSelf);
    }

    [Fact]
    public void ReachingTheGoalWinsAndTheDeathButtonStartsAFreshGame()
    {
        Do("click startButton", "click happinessButton");
        // Era 2 with turnCounter 19 moves to era 3 on this answer.
        GameManager.era = 2;
        GameManager.turnCounter = 19;
        Swipe(-300, 0);
        GameManager.turnCounter = 25;
        GameManager.happiness = 95;
        // 95 + 10 = 105 goes past the happiness goal. The test expects the win screen over the
        // letter sprite.
        GameManager.current = Letter(Effect(happiness: 10), Effect());
        Swipe(-300, 0);
        Do("wait 0.5");
        Assert.True(game.death.activeSelf);
        Assert.Equal("endWin", game.deathButton.image.sprite.name);
        Assert.Equal("backgroundLetter", Background());
        Do("click deathButton", "click happinessButton");

        Assert.Equal(new float[5], Ratings());
        Assert.Equal("Dorf (leicht)", game.eraText.text);
        // A fresh game puts the note button back at 0.8203 of the 1920 height, about 1575.
        Assert.Equal(new Vector3(945, 0.8203f * 1920, 0), game.noteButton.transform.position);
    }

    [Fact]
    public void TheWinIsCheckedBeforeTheDeath()
    {
        Do("click startButton", "click wealthButton");
        // The wealth goal is reached in the same answer that drops happiness to -100. Winning must
        // take priority, and wealth must stay at 100 rather than being reset.
        GameManager.current = Letter(Effect(wealth: 100, happiness: -100), Effect());
        Swipe(-300, 0);

        Assert.Equal("endWin", game.deathButton.image.sprite.name);
        Assert.Equal(100, GameManager.wealth);
    }
}
