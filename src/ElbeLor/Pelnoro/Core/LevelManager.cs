/*
 * Loads level and daily-challenge JSON from Resources into the shared levelData field, and runs
 * content checks on level files against that field. CheckWordIndex reads levelData, so a level
 * must be loaded first. CheckLevels reloads levelData for each level it checks, so afterwards the
 * field holds whichever level it checked last. The chapter helpers turn a global level number into
 * a chapter, or into a position inside a chapter, by subtracting the per-chapter level counts from
 * GameConfig one chapter at a time. Access goes through a lazily created singleton that lives on
 * its own persistent GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;
using ElbeLor.Pelnoro.Core;
using UnityEngine.SceneManagement;

namespace ElbeLor.Pelnoro.Core
{
public class LevelManager:MonoBehaviour
{
    /// <summary>
    /// Backing field for Instance; it is assigned only by the Instance getter.
    /// </summary>
    private static LevelManager instance = null;

    public static LevelManager Instance
    {
        get
        {
            // The first access builds a GameObject, attaches the component and marks it
            // DontDestroyOnLoad, so later scene loads keep the same LevelManager and its loaded
            // levelData.
            if (instance == null)
            {
                //new a game object
                var Obj = new GameObject();
                Obj.name = "LevelManager";

                instance = Obj.AddComponent<LevelManager>();

                GameObject.DontDestroyOnLoad(Obj);
            }
            return instance;
        }
    }

    /// <summary>
    /// Holds the most recently loaded level and is replaced by every Read call and by CheckLevels;
    /// CheckWordIndex reads its grid.
    /// </summary>
    public LevelData levelData;
	int[][] structBubbleMap;
	public int structBubbleMapSize;
	public int activeRow;

    void Awake()
    {
        Debug.Log("Awake");
    }

    /// <summary>
    /// Loads "Levels/Level_" plus the number, so level 12 reads the asset "Levels/Level_12". If no
    /// such asset exists, Resources.Load gives null, ta.text throws, and the catch sets levelData
    /// to null. A missing level therefore returns null and also clears any level loaded earlier.
    /// </summary>
    public LevelData ReadLevelData(int level)
    {
        Debug.Log("Read Level Data" + level);
        string levelDataFile = "Levels/Level_" + level;
        TextAsset ta = Resources.Load(levelDataFile) as TextAsset;
        Debug.Log("levelDataFile " + levelDataFile);
        try
        {
            levelData = JsonUtility.FromJson<LevelData>(ta.text);
        }
        catch (System.NullReferenceException)
        {
            levelData = null;
        }


            return levelData;
    }

    /// <summary>
    /// Works like ReadLevelData but uses the given name as-is under "Challenges/". A missing asset
    /// likewise yields null and clears levelData.
    /// </summary>
    public LevelData ReadDailyData(String level)
    {
        Debug.Log("Read Daily Challenge Data" + level);
        string levelDataFile = "Challenges/" + level;
        TextAsset ta = Resources.Load(levelDataFile) as TextAsset;
        try
        {
            levelData = JsonUtility.FromJson<LevelData>(ta.text);
        }
        catch (System.NullReferenceException)
        {
            levelData = null;
        }
        return levelData;
    }

    /// <summary>
    /// Treats baseStr as a pool of letters in which each character of wordStr must use up one
    /// unused copy. With base "ACT", the word "CAT" passes, but "TACT" fails because its second T
    /// finds no copy left. The comparison is case-sensitive.
    /// </summary>
    private bool IsWordFitBaseLetters(string baseStr, string wordStr)
    {
        Array wordArray = wordStr.ToCharArray();
        ArrayList baseArryList = new ArrayList();
        Char[] charsBase = baseStr.ToCharArray();
        foreach (Char baseitem in charsBase)
        {
            baseArryList.Add(baseitem);
        }

        bool retVal = true;
        foreach (Char word in wordArray)
        {
            if (baseArryList.Contains(word))
            {
                baseArryList.Remove(word);
            }
            else
            {
                retVal = false;
            }
        }

        // Both success branches return true, so leftover base letters never matter and the result
        // is simply whether every letter was found.
        if (baseArryList.Count > 0 && retVal)
        {
            return true;
        }
        else if (baseArryList.Count == 0 && retVal)
        {
            return true;
        }
        else
        {
            return false;
        }

    }
    /// <summary>
    /// Reports whether answerWord can be read across or down from any grid cell that holds its
    /// first letter. A run counts only from a word start, meaning the first column or row or a cell
    /// after a space. It extends until a space or the grid edge and must equal the whole answer.
    /// With Col 4 and a row "CAT ", the run from column 0 reads "CAT" and stops at the space. The
    /// method needs a loaded levelData, a WordMap of at least Row*Col characters and a non-empty
    /// answer, because answerWord[0] throws on an empty string.
    /// </summary>
    public bool CheckWordIndex(string answerWord)
    {
        for (int i = 0; i < levelData.Row; i++)
        {
            for (int j = 0; j < levelData.Col; j++)
            {
                // The grid is row-major, so cell (i, j) is at index i*Col+j; with Col 4, cell (1,
                // 2) is index 6.
                if (levelData.WordMap[i * levelData.Col + j] == answerWord[0])
                {
                    //check lateral
                    if ((j > 0 && levelData.WordMap[i * levelData.Col + (j - 1)] == ' ') || j == 0)
                    {

                        int k = j + 1;
                        string resultWord = levelData.WordMap[i * levelData.Col + j].ToString();
                        if (k < levelData.Col)
                        {
                            for (k = j + 1; k < levelData.Col; k++)
                            {
                                //判断字符是不是空格
                                if (levelData.WordMap[i * levelData.Col + k] != ' ')
                                {
                                    resultWord += levelData.WordMap[i * levelData.Col + k];
                                }
                                else
                                {
                                    break;
                                }

                            }
                        }

                        if (resultWord == answerWord)
                        {
                            return true;
                        }
                    }

                    //check down
                    if ((i > 0 && levelData.WordMap[(i - 1) * levelData.Col + j] == ' ') || i == 0)
                    {
                        int k = i + 1;
                        string resultWord = levelData.WordMap[i * levelData.Col + j].ToString();
                        if (k < levelData.Row)
                        {
                            for (k = i + 1; k < levelData.Row; k++)
                            {
                                if (levelData.WordMap[k * levelData.Col + j] != ' ')
                                {
                                    resultWord += levelData.WordMap[k * levelData.Col + j];
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }

                        if (resultWord == answerWord)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;


    }

    private bool IsWordInLib(string[] lib, string word)
    {
        foreach (var libWord in lib)
        {
            if (libWord.ToUpper() == word.ToUpper())
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Runs a content check over level assets 1 up to, but not including, GameConfig.TotalLevel,
    /// and logs each problem with a "######" prefix. Each level is loaded straight into levelData
    /// so that CheckWordIndex sees it. Unlike ReadLevelData there is no catch, so a missing level
    /// asset throws here.
    /// </summary>
    public void CheckLevels()
    {
        string dictFile = "words";
        TextAsset dictasset = Resources.Load(dictFile) as TextAsset;
        string[] dict = dictasset.text.Split('\n');

        for (int currLevel = 1; currLevel < GameConfig.TotalLevel; currLevel++)
        {
            Debug.Log("level " + currLevel);

            string levelDataFile = "Levels/Level_" + currLevel;
            TextAsset ta = Resources.Load(levelDataFile) as TextAsset;
            levelData = JsonUtility.FromJson<LevelData>(ta.text);

            // Every non-space grid letter must occur in BaseLetters; only its presence is tested,
            // not how many copies there are.
            foreach (char letter in levelData.WordMap)
            {
                if (letter != ' ')
                {
                    //判断base letters 包不包含这个字母
                    if (!levelData.BaseLetters.Contains(letter.ToString()))
                    {
                        Debug.Log("######Level " + currLevel + " base letter wrong");
                    }
                }
            }

            // flag records whether CoinWord is one of the answers. An empty CoinWord is never
            // reported.
            bool flag = false;
            foreach (string answer in levelData.Answers)
            {
                if (!IsWordFitBaseLetters(levelData.BaseLetters, answer))
                {
                    Debug.Log("######Level " + currLevel + " baseletter " + answer + " not fit");
                }

                if (answer == levelData.CoinWord)
                {
                    flag = true;
                }
            }

            if (levelData.CoinWord != string.Empty && !flag)
            {
                Debug.Log("######Level " + currLevel + "coin word not in answer");
            }

            // Each answer must be placeable in the grid and must not also be listed among
            // ExtraWords.
            foreach (string answer in levelData.Answers)
            {
                if (!CheckWordIndex(answer))
                {
                    Debug.Log("######Level " + currLevel + "can not fill answer" );
                }

                foreach (string extraWord in levelData.ExtraWords)
                {
                    if (extraWord == answer)
                    {
                        Debug.Log("######Level " + currLevel + " Extra word contains answer ");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Subtracts chapter sizes until the remainder fits and returns a 1-based chapter, or -1 past
    /// the last chapter. With chapter sizes 10 and 20, level 15 becomes 5 after chapter 0 and then
    /// fits chapter 1, so it returns 2. Level 10 gives 10-10=0 and returns 1.
    /// </summary>
    public int GetChapter(int level)
    {
        int currLevel = level;

        for (int i = 0; i < GameConfig.TotalChapter; i++)
        {
            int levelNum = GameConfig.GetLevelsNum(i);
            if (currLevel - levelNum <= 0)
            {
                return i + 1;
            }
            else
            {
                currLevel = currLevel - levelNum;
            }
        }

        return -1;
    }

    /// <summary>
    /// Ignores any level argument and uses the user's saved Level, returning its position within
    /// the first chapter, up to index chapter, that contains it, or 0 otherwise. Here chapter is a
    /// 0-based loop bound, while GetChapter returns a 1-based number. With sizes 10 and 20, level
    /// 15 and chapter 1, it returns 5.
    /// </summary>
    public int GetChapterLevel(int chapter)
    {
        int currLevel = UserData.Instance.GetService().Level;

        for (int i = 0; i <= chapter; i++)
        {
            int levelNum = GameConfig.GetLevelsNum(i);
            if (currLevel - levelNum <= 0)
            {
                return currLevel;
            }
            else
            {
                currLevel = currLevel - levelNum;
            }
        }

        return 0;

    }

    /// <summary>
    /// Builds a year, month, day key from the device's local date, padding month and day below 10
    /// with a leading zero. Month 3 and day 7 therefore add "03" and "07" after the year.
    /// </summary>
    public String GetChallengeLevelFileName()
    {
        String filename = string.Empty;
        DateTime dd = DateTime.Today;

        filename = dd.Year + string.Empty;

        if (dd.Month < 10)
        {
            filename = filename + "0" + dd.Month;
        }
        else
        {
            filename = filename + dd.Month;
        }


        if (dd.Day < 10)
        {
            filename = filename + "0" + dd.Day;
        }
        else
        {
            filename = filename + dd.Day;
        }

        return filename;
    }



}
}
