/*
 * Loads the game's letters from a JSON resource and hands out a random letter each turn.
 * Database.Start reads the "letters" TextAsset, Json.NET fills LetterManager.Letters, and Sort
 * splits the letters into buckets by era. The static Database.GetNext forwards to
 * LetterManager.GetNext, which draws from the era-0 letters and the requested era's letters
 * together. GetNext works only after Start has run Sort.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class Option
{
    public string Name { get; set; }
    public float Wealth { get; set; }
    public float Population { get; set; }
    public float Happiness { get; set; }
    public float Environment { get; set; }
    public float Influence { get; set; }
}

public class Letter
{
    public int Era { get; set; }
    public string Title { get; set; }
    public string Text { get; set; }
    public string Question { get; set; }
    public List<Option> Options { get; set; }
}

public class LetterManager
{
    public List<Letter> Letters { get; set; }
    public Dictionary<int, List<Letter>> SortedLetters { get; set; }

    /// <summary>
    /// The size of the era-0 bucket, which is shared by every era. It is set by Sort.
    /// </summary>
    private int stdLenght = 0;

    public void Sort()
    {
        SortedLetters = new Dictionary<int, List<Letter>>();

        // Buckets for eras 0 to 4 always exist, even when empty, so GetNext finds a list for any
        // of those eras. A letter whose Era is outside 0 to 4 makes the Add below throw
        // KeyNotFoundException.
        for (int i = 0; i != 5; i++)
        {
            SortedLetters.Add(i, new List<Letter>());
        }

        foreach (Letter l in Letters)
        {
            SortedLetters[l.Era].Add(l);
        }

        Debug.Log(Letters.Count);
        Debug.Log(SortedLetters[0].Count);
        Debug.Log(SortedLetters[1].Count);
        Debug.Log(SortedLetters[2].Count);
        Debug.Log(SortedLetters[3].Count);

        // The flat list is released once sorted. A second call to Sort would then fail in the
        // foreach, so Sort must run only once.
        Letters = null;

        stdLenght = SortedLetters[0].Count;
    }

    public Letter GetNext(int era)
    {
        // Draws from the shared bucket and the era bucket as one range; with 10 shared and 5 era
        // letters it returns 0 to 14. The int overload of Random.Range excludes its upper bound.
        int rng = UnityEngine.Random.Range(0, stdLenght + SortedLetters[era].Count);

        // Low draws pick a shared letter, and the rest are offset into the era bucket. With 10
        // shared letters, a draw of 12 returns era letter 2.
        if (rng < stdLenght)
        {
            return SortedLetters[0][rng];
        }
        else
        {
            return SortedLetters[era][rng - stdLenght];
        }
    }
}

class Database : MonoBehaviour
{
    private static LetterManager letterManager;

    void Start()
    {
        TextAsset json = Resources.Load("letters") as TextAsset;

        letterManager = JsonConvert.DeserializeObject<LetterManager>(json.text);

        // Sort has to finish before any call to GetNext, because GetNext reads stdLenght and
        // SortedLetters.
        letterManager.Sort();        
    }

    public static Letter GetNext(int era)
    {
        return letterManager.GetNext(era);
    }
}
