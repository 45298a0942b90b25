/*
 * Lays out a level's letter grid and tracks play on it. Load sizes square cells to fit the region
 * and creates one cell per non-space character of the level's row-major word map. It then maps
 * each answer to its run of cells and either restores saved progress or starts afresh, with
 * separate save slots for the normal and daily-challenge modes. CheckAnswer sorts each swiped word
 * into a new answer, a new extra word, a repeat or a miss, reveals the answer's cells, pays for
 * starred cells and keeps the combo count, then writes fill flags, found words and hint offsets
 * back to user data. ShowHint reveals one letter at a time at reduced opacity, and
 * CheckAndFillWord turns any answer whose cells are all revealed, at least one only by a hint,
 * into a found word. In the daily mode a butterfly sits on a hidden letter of one answer, and the
 * level ends through CheckGameComplete once every cell's letter object is active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ElbeLor.GameEngine.Libs.Log;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ElbeLor.Pelnoro.Core.UI;

namespace ElbeLor.Pelnoro.Core
{
    /// <summary>
    /// Scene-wide grid component reached through Instance. Cells, answer-to-cell mapping, hint
    /// offsets and found-word lists live here for one level. The matching user-data fields act as
    /// the persistent copy, and they are rewritten after each reveal.
    /// </summary>
    public class WordRegion : MonoBehaviour
    {
        public Camera camera;
        /// <summary>
        /// Shows the word being swiped; CheckAnswer colours it by outcome (answer, valid extra,
        /// existing, wrong) and then fades it out.
        /// </summary>
        public TextPreview textPreview;
        /// <summary>
        /// Effect prefab spawned over each newly revealed letter and destroyed 3 or 4 seconds
        /// later; its fsg1/lizi1 child is rescaled by cellSize / 100 so the effect grows with the
        /// cells.
        /// </summary>
        public GameObject wordStarEffect;
        /// <summary>
        /// Assigned only in daily mode by Awake. FlyToTop reads it with fillImg to aim the
        /// collected butterfly at the end of the bar's filled part.
        /// </summary>
        private GameObject progressBarFill;
        private Image fillImg;
        private int numWords;
        private int numCol;
        private int numRow;
        /// <summary>
        /// Side length of one square cell in the region's units, chosen in Load as the smaller of
        /// the width-fit and height-fit sizes so the whole grid fits both ways.
        /// </summary>
        private float cellSize;
        private float startFirstColX;
        private bool hasLongLine;
        /// <summary>
        /// Combo of consecutive correct finds. Each new answer, new extra word or hint-completed
        /// word adds one. A repeated word, or a wrong word longer than one letter, sets it back to
        /// 0. It is mirrored into CurrentHit in user data so a restored level resumes the combo.
        /// </summary>
        private int currHit;
        /// <summary>
        /// Counts consecutive one-letter submissions. Any word longer than one letter resets it,
        /// and the third in a row shows the click-only-one tip and starts again from 0.
        /// </summary>
        private int clickOnlyOneWord;
        /// <summary>
        /// Counts wrong words whose length matches no answer length; unlike the combo it is not
        /// reset by correct finds. Every third such word outlines a random unfound answer through
        /// ShowTipRegion.
        /// </summary>
        private int wrongLength;
        private GameObject reward;
        private GameObject extraWordObject;
        private RectTransform rt;
        public GameObject cell;
        public GameObject letter;
        public GameObject canvas;
        /// <summary>
        /// True for 0.8 seconds after ShowCheer spawns a cheer banner, then cleared by a scheduled
        /// timer.
        /// </summary>
        public bool cheerDisplaying;
        /// <summary>
        /// Local position that ResetWordRegion puts the region back to, together with unit scale.
        /// </summary>
        private Vector3 OriginalPos = new Vector3(0, 265, 1);
        /// <summary>
        /// Indexed [row, col] like the word map; an entry is null where the map holds a space, so
        /// every loop over the grid must test for null before touching a cell.
        /// </summary>
        private Cell[,] cellTable;
        /// <summary>
        /// Answers found in this session, in the order found. It is restored from saved progress
        /// and consulted to tell new answers from repeats.
        /// </summary>
        private List<string> filledWords = new List<string>();
        /// <summary>
        /// Extra words found in this session; CheckGameComplete empties it, but the saved list in
        /// user data is left alone there.
        /// </summary>
        private List<string> foundExtraWords = new List<string>();
        /// <summary>
        /// Maps each answer to its cells in reading order, first letter first, built by
        /// InitWordIndex. An answer that no run of cells spells gets no entry here.
        /// </summary>
        private Dictionary<string, List<Cell>> answerInfo = new Dictionary<string, List<Cell>>();
        /// <summary>
        /// Per unfound answer, the offset of the next letter a hint would reveal; 0 means start at
        /// the first letter. Found answers are removed, so the keys are the words still open to
        /// hints.
        /// </summary>
        private Dictionary<string, int> hintCount = new Dictionary<string, int>();
        /// <summary>
        /// Gap between neighbouring cells. With 0, the layout formulas in Load reduce to plain
        /// multiples of cellSize.
        /// </summary>
        private int cellGap = 0;
        private int cellRow = 0;
        private int cellCol = 0;
        /// <summary>
        /// Holds an extra word found while tutorial step 4 is running, instead of recording it
        /// straight away.
        /// </summary>
        public string currCheckWord;

        /// <summary>
        /// Index into currButterflyWord of the cell the butterfly sits on; persisted with the word
        /// as CurrentButterflyWordIndex.
        /// </summary>
        private int currButterflyWordIndex;
        private Cell currButterflyCell;
        /// <summary>
        /// Answer the butterfly sits on. An empty string means the daily level has no butterfly
        /// left, which makes ShowHint fall back to its normal choice and RecoverButterfly do
        /// nothing.
        /// </summary>
        public string currButterflyWord = string.Empty;
        /// <summary>
        /// Set by FlyToTop to one more than the index of the requiredBeans threshold the butterfly
        /// count just reached. CheckGameComplete adds it to the saved BeanNum when a daily level
        /// finishes.
        /// </summary>
        public int beanNum;
        public GameObject butterFly;
        private GameObject transition;

        /// <summary>
        /// Backing field for Instance; holds whichever WordRegion ran Awake last.
        /// </summary>
        private static WordRegion instance;

        /// <summary>
        /// Returns the component set by the most recent Awake, or null before any has run.
        /// </summary>
        public static WordRegion Instance
        {
            get
            {
                return WordRegion.instance;
            }
        }

        /// <summary>
        /// Must run before other scripts read Instance. In the daily mode it also caches the
        /// progress-bar objects that FlyToTop later needs.
        /// </summary>
        void Awake()
        {
            WordRegion.instance = this;

            this.rt = gameObject.GetComponent<RectTransform>();

            // With the test config's CheckLevel switch on, ShowHint is invoked by name after one
            // second and then every 0.01 seconds, revealing letters rapidly until the level
            // completes.
            if (TestConfig.Instance.CheckLevel)
            {
                InvokeRepeating("ShowHint", 1, 0.01f);
            }

            // In any other mode progressBarFill and fillImg stay null.
            if (GameLogic.Instance.Type == GameLogic.GameType.DailyChallenge)
            {
                progressBarFill = GameSceneUIManager.Instance.dailyProgressBar;
                fillImg = GameSceneUIManager.Instance.fillImg;
            }
        }

        void Start()
        {

        }

        /// <summary>
        /// Order matters: layout first, then the answer mapping, then restore or fresh start.
        /// Restoring removes stars from revealed cells, and those stars exist only after
        /// InitAnswerIndexs has run CreateStar for the coin word.
        /// </summary>
        public void Load()
        {
            transform.localScale = new Vector3(1, 1, 1);
            // Row and column counts come from the level data; the word map is expected to hold
            // cellRow * cellCol characters, read row by row.
            cellRow = GameLogic.Instance.LevelData.Row;
            cellCol = GameLogic.Instance.LevelData.Col;

            LogManager.Debug(LogTags.GENERAL, "level row " + cellRow);
            LogManager.Debug(LogTags.GENERAL, "level col " + cellCol);
            LogManager.Debug(LogTags.GENERAL, "Coin Word" + GameLogic.Instance.LevelData.CoinWord);

            // A load starts with no combo and no wrong combo; CreateFromProgress then puts back
            // the saved combo for a normal level.
            currHit = 0;
            GlobalVariables.CurrWrongCombo = 0;

            RectTransform wordRegionRt = (RectTransform)transform;
            // Width a cell would get if the columns filled the whole region, with cellGap on both
            // outer edges and between columns; cellHeight does the same vertically.
            float cellWidth = (wordRegionRt.rect.width - (cellCol + 1) * cellGap) / cellCol;
            float cellHeight = (wordRegionRt.rect.height - (cellRow + 1) * cellGap) / cellRow;
            float marginX = 0f;
            float marginY = 0f;
            // The smaller candidate wins so square cells fit both ways, and the leftover space is
            // split into equal margins to centre the grid. Example: region 600 by 300, 4 columns
            // and 3 rows give cellWidth 150 and cellHeight 100. The else branch then sets cellSize
            // 100, marginX (600 - 400) / 2 = 100 and marginY 0.
            if (cellHeight >= cellWidth)
            {
                marginX = (wordRegionRt.rect.width - cellWidth * cellCol - (cellCol - 1) * cellGap) / 2;
                marginY = (wordRegionRt.rect.height - cellWidth * cellRow - (cellRow - 1) * cellGap) / 2;
                cellSize = cellWidth;
            }
            else
            {
                // LevelData.Col and LevelData.Row here hold the same values as cellCol and
                // cellRow.
                marginX = (wordRegionRt.rect.width - cellHeight * cellCol - (GameLogic.Instance.LevelData.Col - 1) * cellGap) / 2;
                marginY = (wordRegionRt.rect.height - cellHeight * cellRow - (GameLogic.Instance.LevelData.Row - 1) * cellGap) / 2;
                cellSize = cellHeight;
            }
            LogManager.Debug(LogTags.GENERAL, "cell size " + cellSize);

            cellTable = new Cell[cellRow, cellCol];
            for (int i = 0; i < cellRow; i++)
            {
                for (int j = 0; j < cellCol; j++)
                {
                    // A space in the word map means no cell; every other character becomes a cell
                    // showing that character.
                    if (GameLogic.Instance.LevelData.WordMap[i * cellCol + j] != ' ')
                    {
                        GameObject celli = Instantiate(cell, Vector3.zero, Quaternion.identity) as GameObject;
                        cellTable[i, j] = celli.GetComponent<Cell>();
                        celli.transform.SetParent(transform, false);

                        // calculate all the cell positon
                        float x = j * cellSize + cellSize / 2 + cellGap * j - wordRegionRt.rect.width / 2 + marginX;
                        // Coordinates are offsets from the middle of the region: x from its left
                        // edge, y down from its top edge. With width 600, height 300, cellSize
                        // 100, marginX 100 and marginY 0, cell (0, 0) lands at x = 50 - 300 + 100
                        // = -150 and y = 300 - 50 - 150 = 100.
                        float y = wordRegionRt.rect.height - i * cellSize - cellSize / 2 - cellGap * i - wordRegionRt.rect.height / 2 - marginY;

                        // Records the expected character and grid position. The position is used
                        // by CreateStar, SaveHints and the other code that maps a Cell back to
                        // cellTable.
                        cellTable[i, j].content = GameLogic.Instance.LevelData.WordMap[i * cellCol + j];
                        // Every cell starts unrevealed; CreateFromProgress, CheckAnswer and
                        // CheckAndFillWord set the flag later.
                        cellTable[i, j].filled = false;
                        cellTable[i, j].row = i;
                        cellTable[i, j].col = j;

                        // cell position and size
                        celli.transform.localScale = new Vector3(1, 1, 1);
                        celli.transform.localPosition = new Vector3(x, y, 0);
                        RectTransform cellRt = (RectTransform)celli.transform;
                        cellRt.sizeDelta = new Vector2(cellSize, cellSize);
                        cellTable[i, j].cellBg.GetComponent<RectTransform>().sizeDelta = new Vector2(cellSize, cellSize);

                        // set up letter image and size
                        var letterObject = cellTable[i, j].letter;
                        // The sprite is looked up by the cell's character itself, so each
                        // character in a word map needs a matching sprite under Textures/Words.
                        var letterSprite = Resources.Load<Sprite>("Textures/Words/" + cellTable[i, j].content);
                        letterObject.GetComponent<Image>().sprite = letterSprite;
                        RectTransform letterRt = (RectTransform)letterObject.transform;
                        letterRt.sizeDelta = new Vector2(cellSize, cellSize);
                        iTween.Init(cellTable[i, j].letter);
                    }
                    else
                    {
                        // Kept explicitly null so null tests elsewhere skip the blank positions.
                        cellTable[i, j] = null;
                    }
                }
            }

            // Must run after the grid exists, since InitWordIndex reads cellTable entries into
            // answerInfo.
            InitAnswerIndexs();

            if (GameLogic.Instance.Type == GameLogic.GameType.Normal)
            {
                // Saved normal progress is used only when a save exists, was stamped for the level
                // now being played and passes CheckProgress; anything else starts the level fresh.
                if (UserData.Instance.GetService().HasSavedProgress && UserData.Instance.GetService().ProgressLevel == UserData.Instance.GetService().CurrentLevel && CheckProgress())
                {
                    CreateFromProgress();
                }
                else
                {
                    CreateNew();
                }
            }
            else
            {
                // The first daily level played on a given day sends an analytics event and sets
                // the flag so later loads that day skip it.
                if (!UserData.Instance.GetService().IfPlayedDailyToday)
                {
                    Functions.Instance.UmengAnalysis("PlayDailyChalange");
                    UserData.Instance.GetService().IfPlayedDailyToday = true;
                }

                // Daily progress is not compared with a level number; it only has to exist and
                // pass CheckDailyProgress.
                if (UserData.Instance.GetService().DailyHasSavedProgress && CheckDailyProgress())
                {
                    CreateFromDailyProgress();
                }
                else
                {
                    CreateNewDaily();
                }
            }
        }

        /// <summary>
        /// Checks that the saved normal progress fits the current level. It fails if any hinted or
        /// filled flag sits on a blank position, if any saved found word is not an answer, or if
        /// any saved extra word is not an extra word. It also fails if a filled cell's character
        /// appears in none of the saved found words.
        /// </summary>
        public bool CheckProgress()
        {
            Debug.Log("CheckProgress");

            // The saved maps are indexed like the word map, so a flag on a space means the save
            // was made for a different layout.
            for (int i = 0; i < UserData.Instance.GetService().HintWordMap.Length; i++)
            {
                if (UserData.Instance.GetService().HintWordMap[i] && GameLogic.Instance.LevelData.WordMap[i] == ' ')
                {
                    Debug.Log("HintWordMap Error");
                    return false;
                }
            }

            for (int i = 0; i < UserData.Instance.GetService().FillWordMap.Length; i++)
            {
                if (UserData.Instance.GetService().FillWordMap[i] && GameLogic.Instance.LevelData.WordMap[i] == ' ')
                {
                    Debug.Log("FillWordMap Error");
                    return false;
                }
            }

            // Answers and ExtraWords are arrays, so Contains here is the LINQ extension and
            // compares whole strings.
            foreach (var item in UserData.Instance.GetService().FilledWords)
            {
                if (!GameLogic.Instance.LevelData.Answers.Contains(item))
                {
                    Debug.Log("FilledWords Error");
                    return false;
                }
            }

            foreach (var item in UserData.Instance.GetService().FoundExtraWords)
            {
                if (!GameLogic.Instance.LevelData.ExtraWords.Contains(item))
                {
                    Debug.Log("ExtraWords Error");
                    return false;
                }
            }

            // Collects the character of every cell saved as filled, to test it against the letters
            // of the saved found words below.
            List<char> fillWordChars = new List<char>();
            for (int i = 0; i < UserData.Instance.GetService().FillWordMap.Length; i++)
            {
                if (UserData.Instance.GetService().FillWordMap[i])
                {
                    fillWordChars.Add(GameLogic.Instance.LevelData.WordMap[i]);
                }
            }

            List<char> foundTableChars = new List<char>();
            foreach (var item in UserData.Instance.GetService().FilledWords)
            {
                for (int j = 0; j < item.Length; j++)
                {
                    foundTableChars.Add(item[j]);
                }
            }

            // Only membership of each character is checked, not its position. Example: saved found
            // word CAT with a filled cell holding D fails, while a filled cell holding A passes
            // wherever it sits.
            foreach (var item in fillWordChars)
            {
                if (!foundTableChars.Contains(item))
                {
                    Debug.Log("answer and fill char not same");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same four checks as CheckProgress, applied to the daily save slot instead of the normal
        /// one.
        /// </summary>
        public bool CheckDailyProgress()
        {
            Debug.Log("CheckProgress");

            for (int i = 0; i < UserData.Instance.GetService().DailyHintWordMap.Length; i++)
            {
                if (UserData.Instance.GetService().DailyHintWordMap[i] && GameLogic.Instance.LevelData.WordMap[i] == ' ')
                {
                    Debug.Log("HintWordMap Error");
                    return false;
                }
            }

            for (int i = 0; i < UserData.Instance.GetService().DailyFillWordMap.Length; i++)
            {
                if (UserData.Instance.GetService().DailyFillWordMap[i] && GameLogic.Instance.LevelData.WordMap[i] == ' ')
                {
                    Debug.Log("FillWordMap Error");
                    return false;
                }
            }

            foreach (var item in UserData.Instance.GetService().DailyFilledWords)
            {
                if (!GameLogic.Instance.LevelData.Answers.Contains(item))
                {
                    Debug.Log("FilledWords Error");
                    return false;
                }
            }

            foreach (var item in UserData.Instance.GetService().DailyFoundExtraWords)
            {
                if (!GameLogic.Instance.LevelData.ExtraWords.Contains(item))
                {
                    Debug.Log("ExtraWords Error");
                    return false;
                }
            }

            List<char> fillWordChars = new List<char>();
            for (int i = 0; i < UserData.Instance.GetService().DailyFillWordMap.Length; i++)
            {
                if (UserData.Instance.GetService().DailyFillWordMap[i])
                {
                    fillWordChars.Add(GameLogic.Instance.LevelData.WordMap[i]);
                }
            }

            List<char> foundTableChars = new List<char>();
            foreach (var item in UserData.Instance.GetService().DailyFilledWords)
            {
                for (int j = 0; j < item.Length; j++)
                {
                    foundTableChars.Add(item[j]);
                }
            }

            foreach (var item in fillWordChars)
            {
                if (!foundTableChars.Contains(item))
                {
                    Debug.Log("answer and fill char not same");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the visible grid from the normal save slot. Hinted cells get a new letter at
        /// 60% opacity and filled cells one at full opacity, each parented to the cell's background
        /// and made the cell's letter. Found lists, hint offsets and the combo come back too. Any
        /// exception falls back to CreateNew, which resets the save slot.
        /// </summary>
        public void CreateFromProgress()
        {
            Debug.Log("CreateFromProgress");
            try
            {
                // A null map means nothing of that kind was saved; the else branch gives the slot
                // an empty map sized for the grid so later Save calls can write into it.
                if (UserData.Instance.GetService().HintWordMap != null)
                {
                    for (int i = 0; i < cellRow; i++)
                    {
                        for (int j = 0; j < cellCol; j++)
                        {
                            if (UserData.Instance.GetService().HintWordMap[i * cellCol + j])
                            {
                                // A fresh letter object is made for the restored cell and replaces
                                // the reference in cell.letter; all later code that reveals or
                                // tweens this cell works on the new object.
                                GameObject letter1 = Instantiate(this.letter);
                                letter1.transform.SetParent(cellTable[i, j].cellBg.transform);
                                Sprite letterSprite = Resources.Load<Sprite>("Textures/Words/" + cellTable[i, j].content);
                                letter1.GetComponent<Image>().sprite = letterSprite;
                                letter1.transform.localScale = new Vector3(1, 1, 1);
                                letter1.transform.localPosition = new Vector3(0, 0, 0);
                                Color c = letter1.GetComponent<Image>().color;
                                // 60% opacity marks a letter revealed only by a hint; CheckAnswer
                                // and CheckAndFillWord raise it to full opacity when the word is
                                // found.
                                c.a = 0.6f;
                                letter1.GetComponent<Image>().color = c;
                                RectTransform letterRt = (RectTransform)letter1.transform;
                                letterRt.sizeDelta = new Vector2(cellSize, cellSize);
                                cellTable[i, j].letter = letter1;
                                cellTable[i, j].hinted = true;
                                // A revealed cell loses its star, so finding its word later pays
                                // nothing for that cell.
                                if (cellTable[i, j].coin != null)
                                {
                                    GameObject.Destroy(cellTable[i, j].coin);
                                    cellTable[i, j].coin = null;
                                }
                            }
                        }
                    }
                }
                else
                {
                    UserData.Instance.GetService().HintWordMap = new bool[cellRow * cellCol];
                }

                // Filled cells are restored after hinted ones, so a cell flagged both ways ends up
                // with the filled letter and both flags set.
                if (UserData.Instance.GetService().FillWordMap != null)
                {
                    Debug.Log("Fill Word Map Not null");
                    for (int i = 0; i < cellRow; i++)
                    {
                        for (int j = 0; j < cellCol; j++)
                        {
                            if (UserData.Instance.GetService().FillWordMap[i * cellCol + j])
                            {
                                GameObject letter1 = Instantiate(this.letter);
                                letter1.transform.SetParent(cellTable[i, j].cellBg.transform);
                                Sprite letterSprite = Resources.Load<Sprite>("Textures/Words/" + cellTable[i, j].content);
                                letter1.GetComponent<Image>().sprite = letterSprite;
                                letter1.transform.localScale = new Vector3(1, 1, 1);
                                letter1.transform.localPosition = new Vector3(0, 0, 0);
                                RectTransform letterRt = (RectTransform)letter1.transform;
                                letterRt.sizeDelta = new Vector2(cellSize, cellSize);
                                cellTable[i, j].letter = letter1;
                                cellTable[i, j].filled = true;
                                if (cellTable[i, j].coin != null)
                                {
                                    GameObject.Destroy(cellTable[i, j].coin);
                                    cellTable[i, j].coin = null;
                                }
                            }
                        }
                    }
                }
                else
                {
                    UserData.Instance.GetService().FillWordMap = new bool[cellRow * cellCol];
                }

                // Copies are taken so the session lists and the saved lists are separate objects;
                // SaveFillWord and SaveFoundExtraWords add to the saved ones separately.
                if (UserData.Instance.GetService().FilledWords != null)
                {
                    filledWords = new List<string>(UserData.Instance.GetService().FilledWords);
                }

                if (UserData.Instance.GetService().FoundExtraWords != null)
                {
                    foundExtraWords = new List<string>(UserData.Instance.GetService().FoundExtraWords);
                }

                // A non-empty saved dictionary becomes the session's hint offsets. An empty one
                // rebuilds offset 0 for every answer. A null one leaves hintCount as it already
                // was.
                if (UserData.Instance.GetService().HintCount != null)
                {
                    if (UserData.Instance.GetService().HintCount.Count > 0)
                    {
                        foreach (var item in UserData.Instance.GetService().HintCount)
                        {
                            hintCount = new Dictionary<string, int>(UserData.Instance.GetService().HintCount);
                        }
                    }
                    else
                    {
                        hintCount.Clear();
                        foreach (var item in GameLogic.Instance.LevelData.Answers)
                        {
                            hintCount.Add(item, 0);
                        }
                    }
                }
                // Stamps the save with the level being played, which the next Load compares before
                // restoring.
                UserData.Instance.GetService().ProgressLevel = UserData.Instance.GetService().CurrentLevel;
                // Resumes the combo that was saved with the progress.
                currHit = UserData.Instance.GetService().CurrentHit;

                GlobalVariables.CurrWrongCombo = 0;
                // A restored grid that already shows every letter finishes the level immediately.
                CheckGameComplete();
            }
            catch (Exception ex)
            {
                // Any failure while restoring discards the saved normal progress by starting
                // fresh.
                Debug.Log("expection" + ex);
                CreateNew();
            }
        }

        /// <summary>
        /// Daily counterpart of CreateFromProgress, reading the daily save slot. It neither stamps
        /// a level nor restores the combo, and it brings the butterfly back after a short delay.
        /// </summary>
        public void CreateFromDailyProgress()
        {
            Debug.Log("Create Daily Challenge From Progress.");
            try
            {
                if (UserData.Instance.GetService().DailyHintWordMap != null)
                {
                    for (int i = 0; i < cellRow; i++)
                    {
                        for (int j = 0; j < cellCol; j++)
                        {
                            if (UserData.Instance.GetService().DailyHintWordMap[i * cellCol + j])
                            {
                                GameObject letter1 = Instantiate(this.letter);
                                letter1.transform.SetParent(cellTable[i, j].cellBg.transform);
                                Sprite letterSprite = Resources.Load<Sprite>("Textures/Words/" + cellTable[i, j].content);
                                letter1.GetComponent<Image>().sprite = letterSprite;
                                letter1.transform.localScale = new Vector3(1, 1, 1);
                                letter1.transform.localPosition = new Vector3(0, 0, 0);
                                Color c = letter1.GetComponent<Image>().color;
                                c.a = 0.6f;
                                letter1.GetComponent<Image>().color = c;
                                RectTransform letterRt = (RectTransform)letter1.transform;
                                letterRt.sizeDelta = new Vector2(cellSize, cellSize);
                                cellTable[i, j].letter = letter1;
                                cellTable[i, j].hinted = true;
                                if (cellTable[i, j].coin != null)
                                {
                                    GameObject.Destroy(cellTable[i, j].coin);
                                    cellTable[i, j].coin = null;
                                }
                            }
                        }
                    }
                }
                else
                {
                    UserData.Instance.GetService().DailyHintWordMap = new bool[cellRow * cellCol];
                }

                if (UserData.Instance.GetService().DailyFillWordMap != null)
                {
                    Debug.Log("Fill Word Map Not null");
                    for (int i = 0; i < cellRow; i++)
                    {
                        for (int j = 0; j < cellCol; j++)
                        {
                            if (UserData.Instance.GetService().DailyFillWordMap[i * cellCol + j])
                            {
                                GameObject letter1 = Instantiate(this.letter);
                                letter1.transform.SetParent(cellTable[i, j].cellBg.transform);
                                Sprite letterSprite = Resources.Load<Sprite>("Textures/Words/" + cellTable[i, j].content);
                                letter1.GetComponent<Image>().sprite = letterSprite;
                                letter1.transform.localScale = new Vector3(1, 1, 1);
                                letter1.transform.localPosition = new Vector3(0, 0, 0);
                                RectTransform letterRt = (RectTransform)letter1.transform;
                                letterRt.sizeDelta = new Vector2(cellSize, cellSize);
                                cellTable[i, j].letter = letter1;
                                cellTable[i, j].filled = true;
                                if (cellTable[i, j].coin != null)
                                {
                                    GameObject.Destroy(cellTable[i, j].coin);
                                    cellTable[i, j].coin = null;
                                }
                            }
                        }
                    }
                }
                else
                {
                    UserData.Instance.GetService().DailyFillWordMap = new bool[cellRow * cellCol];
                }

                if (UserData.Instance.GetService().DailyFilledWords != null)
                {
                    filledWords = new List<string>(UserData.Instance.GetService().DailyFilledWords);
                }

                if (UserData.Instance.GetService().DailyFoundExtraWords != null)
                {
                    foundExtraWords = new List<string>(UserData.Instance.GetService().DailyFoundExtraWords);
                }

                if (UserData.Instance.GetService().DailyHintCount != null)
                {
                    if (UserData.Instance.GetService().DailyHintCount.Count > 0)
                    {
                        foreach (var item in UserData.Instance.GetService().DailyHintCount)
                        {
                            hintCount = new Dictionary<string, int>(UserData.Instance.GetService().DailyHintCount);
                        }
                    }
                    else
                    {
                        hintCount.Clear();
                        foreach (var item in GameLogic.Instance.LevelData.Answers)
                        {
                            hintCount.Add(item, 0);
                        }
                    }
                }

                GlobalVariables.CurrWrongCombo = 0;
                // RecoverButterfly runs 0.1 seconds later by name, so CheckGameComplete on the
                // next line runs first.
                Invoke("RecoverButterfly", 0.1f);
                CheckGameComplete();
            }
            catch (Exception ex)
            {
                Debug.Log("expection" + ex);
                CreateNewDaily();
            }
        }

        /// <summary>
        /// Starts the normal level with every answer at hint offset 0 and replaces the whole normal
        /// save slot with empty lists and blank maps sized for this grid. HasSavedProgress is left
        /// alone; the first Save call sets it.
        /// </summary>
        public void CreateNew()
        {
            Debug.Log("CreateNew");
            // Found words are absent from a fresh start, so every answer gets an offset.
            hintCount.Clear();
            foreach (var item in GameLogic.Instance.LevelData.Answers)
            {
                hintCount.Add(item, 0);
            }

            // The saved hint dictionary starts empty, which a later restore reads as "rebuild
            // offset 0 for every answer".
            UserData.Instance.GetService().FilledWords = new List<string>();
            UserData.Instance.GetService().FoundExtraWords = new List<string>();
            UserData.Instance.GetService().HintCount = new Dictionary<string, int>();
            UserData.Instance.GetService().HintWordMap = new bool[cellRow * cellCol];
            UserData.Instance.GetService().FillWordMap = new bool[cellRow * cellCol];
            UserData.Instance.GetService().ProgressLevel = UserData.Instance.GetService().CurrentLevel;
        }

        /// <summary>
        /// Daily counterpart of CreateNew: resets the daily save slot and places a new butterfly
        /// shortly afterwards.
        /// </summary>
        public void CreateNewDaily()
        {
            Debug.Log("Create New Daily.");
            hintCount.Clear();
            foreach (var item in GameLogic.Instance.LevelData.Answers)
            {
                hintCount.Add(item, 0);
            }

            UserData.Instance.GetService().DailyFilledWords = new List<string>();
            UserData.Instance.GetService().DailyFoundExtraWords = new List<string>();
            UserData.Instance.GetService().DailyHintCount = new Dictionary<string, int>();
            UserData.Instance.GetService().DailyHintWordMap = new bool[cellRow * cellCol];
            UserData.Instance.GetService().DailyFillWordMap = new bool[cellRow * cellCol];

            // InitButterFly runs 0.1 seconds later by name and needs answerInfo and the grid
            // already set up by Load.
            Invoke("InitButterFly", 0.1f);
        }

        /// <summary>
        /// Covers each cell of the given word with a star image stored as the cell's coin.
        /// isCoinLetter stays set even after the star object is destroyed; ShowHint pays by that
        /// flag, while CheckAnswer pays only while the coin object exists.
        /// </summary>
        private void CreateStar(List<Cell> word)
        {
            foreach (var item in word)
            {
                GameObject letter1 = Instantiate(this.letter);
                letter1.transform.SetParent(cellTable[item.row, item.col].cellBg.transform);
                Sprite letterSprite = Resources.Load<Sprite>("Textures/GameScene/star");
                letter1.GetComponent<Image>().sprite = letterSprite;
                letter1.transform.localScale = new Vector3(1, 1, 1);
                letter1.transform.localPosition = new Vector3(0, 0, 0);
                RectTransform letterRt = (RectTransform)letter1.transform;
                letterRt.sizeDelta = new Vector2(cellSize, cellSize);
                cellTable[item.row, item.col].coin = letter1;
                cellTable[item.row, item.col].isCoinLetter = true;
            }
        }

        /// <summary>
        /// Finds where answerWord sits in the grid. Scanning row by row, each cell holding the
        /// word's first letter that starts a run is tried, first reading right and then reading
        /// down. A run starts when the neighbour to the left (or above) is a space or the grid
        /// edge, and it goes on until a space or the edge. The first run whose whole text equals
        /// the word is stored and the method returns true. Example: a row reading CATS matches CATS
        /// but not CAT.
        /// </summary>
        public bool InitWordIndex(string answerWord)
        {
            for (int y = 0; y < GameLogic.Instance.LevelData.Row; y++)
            {
                for (int x = 0; x < GameLogic.Instance.LevelData.Col; x++)
                {
                    if (GameLogic.Instance.LevelData.WordMap[y * GameLogic.Instance.LevelData.Col + x] == answerWord[0])
                    {
                        // && binds tighter than ||, so this reads (x > 0 and the left neighbour is
                        // a space) or x == 0; the vertical test below has the same shape.
                        if (x > 0 && GameLogic.Instance.LevelData.WordMap[y * GameLogic.Instance.LevelData.Col + x - 1] == ' ' || x == 0)
                        {
                            var answerCells = new List<Cell>();
                            int col = x + 1;
                            string word = GameLogic.Instance.LevelData.WordMap[y * GameLogic.Instance.LevelData.Col + x].ToString();
                            answerCells.Add(cellTable[y, x]);

                            if (col < GameLogic.Instance.LevelData.Col)
                            {
                                col = x + 1;
                                for (; col < GameLogic.Instance.LevelData.Col; col++)
                                {
                                    if (GameLogic.Instance.LevelData.WordMap[y * GameLogic.Instance.LevelData.Col + col] != ' ')
                                    {
                                        word += GameLogic.Instance.LevelData.WordMap[y * GameLogic.Instance.LevelData.Col + col];
                                        answerCells.Add(cellTable[y, col]);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }

                            // The whole run must equal the word, so a longer run starting with the
                            // same letters does not match.
                            if (word == answerWord)
                            {
                                answerInfo[answerWord] = answerCells;
                                // Stars are placed only on the level's coin word and only when
                                // CurrentLevel equals Level in user data.
                                if (answerWord == GameLogic.Instance.LevelData.CoinWord && UserData.Instance.GetService().CurrentLevel == UserData.Instance.GetService().Level)
                                {
                                    CreateStar(answerInfo[answerWord]);
                                }
                                return true;
                            }
                        }

                        // Tried even when the horizontal reading from this cell failed, so a cell
                        // starting both an across and a down run can match either way.
                        if (y > 0 && GameLogic.Instance.LevelData.WordMap[(y - 1) * GameLogic.Instance.LevelData.Col + x] == ' ' || y == 0)
                        {
                            var answerCells = new List<Cell>();
                            answerCells.Add(cellTable[y, x]);
                            int row = y + 1;
                            string word = GameLogic.Instance.LevelData.WordMap[y * GameLogic.Instance.LevelData.Col + x].ToString();

                            if (row < GameLogic.Instance.LevelData.Row)
                            {
                                row = y + 1;
                                for (; row < GameLogic.Instance.LevelData.Row; row++)
                                {
                                    if (GameLogic.Instance.LevelData.WordMap[row * GameLogic.Instance.LevelData.Col + x] != ' ')
                                    {
                                        word += GameLogic.Instance.LevelData.WordMap[row * GameLogic.Instance.LevelData.Col + x];
                                        answerCells.Add(cellTable[row, x]);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }

                            if (word == answerWord)
                            {
                                answerInfo[answerWord] = answerCells;
                                if (answerWord == GameLogic.Instance.LevelData.CoinWord && UserData.Instance.GetService().CurrentLevel == UserData.Instance.GetService().Level)
                                {
                                    CreateStar(answerInfo[answerWord]);
                                }
                                return true;
                            }
                        }
                    }
                }
            }

            // No run in the grid spells the word; the caller only logs this.
            return false;
        }

        /// <summary>
        /// Builds answerInfo for every answer in the level, in the order of the Answers array.
        /// </summary>
        public void InitAnswerIndexs()
        {
            foreach (var answer in GameLogic.Instance.LevelData.Answers)
            {
                if (!InitWordIndex(answer))
                {
                    Debug.Log("can not fill answer");
                }
            }
        }

        /// <summary>
        /// Copies each cell's hinted flag into the flat save map for the current mode at index row
        /// * cellCol + col; blank positions keep whatever the map held. It marks that slot as
        /// having saved progress.
        /// </summary>
        public void SaveHints()
        {
            if (GameLogic.Instance.Type == GameLogic.GameType.Normal)
            {
                for (int i = 0; i < cellRow; i++)
                {
                    for (int j = 0; j < cellCol; j++)
                    {
                        if (cellTable[i, j] != null)
                        {
                            UserData.Instance.GetService().HintWordMap[i * cellCol + j] = cellTable[i, j].hinted;
                        }
                    }
                }
                UserData.Instance.GetService().HasSavedProgress = true;
            }
            else
            {
                for (int i = 0; i < cellRow; i++)
                {
                    for (int j = 0; j < cellCol; j++)
                    {
                        // A Unity object used as a condition is false when it is null or
                        // destroyed, so this skips blank positions like the null test above.
                        if (cellTable[i, j])
                        {
                            UserData.Instance.GetService().DailyHintWordMap[i * cellCol + j] = cellTable[i, j].hinted;
                        }
                    }
                }
                UserData.Instance.GetService().DailyHasSavedProgress = true;
            }
        }

        /// <summary>
        /// Same as SaveHints for the filled flag. The saved map therefore always matches the cells'
        /// current filled state, including cells filled by crossing words.
        /// </summary>
        public void SaveFills()
        {
            if (GameLogic.Instance.Type == GameLogic.GameType.Normal)
            {
                for (int i = 0; i < cellRow; i++)
                {
                    for (int j = 0; j < cellCol; j++)
                    {
                        if (cellTable[i, j] != null)
                        {
                            UserData.Instance.GetService().FillWordMap[i * cellCol + j] = cellTable[i, j].filled;
                        }
                    }
                }
                UserData.Instance.GetService().HasSavedProgress = true;
            }
            else
            {
                for (int i = 0; i < cellRow; i++)
                {
                    for (int j = 0; j < cellCol; j++)
                    {
                        if (cellTable[i, j] != null)
                        {
                            UserData.Instance.GetService().DailyFillWordMap[i * cellCol + j] = cellTable[i, j].filled;
                        }
                    }
                }
                UserData.Instance.GetService().DailyHasSavedProgress = true;
            }
        }

        /// <summary>
        /// Stores a copy of hintCount, so later changes to the session dictionary do not reach the
        /// saved one until this runs again.
        /// </summary>
        public void SaveHintCount()
        {
            if (GameLogic.Instance.Type == GameLogic.GameType.Normal)
            {
                UserData.Instance.GetService().HintCount = new Dictionary<string, int>(hintCount);
                UserData.Instance.GetService().HasSavedProgress = true;
            }
            else
            {
                UserData.Instance.GetService().DailyHintCount = new Dictionary<string, int>(hintCount);
                UserData.Instance.GetService().DailyHasSavedProgress = true;
            }
        }

        /// <summary>
        /// Appends the word to the saved found list of the current mode and rewrites the fill map
        /// in the same step, so the saved list and map describe the same state. The saved list must
        /// already exist, as CreateNew, CreateNewDaily or a restore leave it.
        /// </summary>
        public void SaveFillWord(string word)
        {
            if (GameLogic.Instance.Type == GameLogic.GameType.Normal)
            {
                UserData.Instance.GetService().FilledWords.Add(word);
                Debug.Log("SaveFillWord " + word + " now is " + UserData.Instance.GetService().FilledWords.Count);
                SaveFills();
                UserData.Instance.GetService().HasSavedProgress = true;
            }
            else
            {
                UserData.Instance.GetService().DailyFilledWords.Add(word);
                SaveFills();
                UserData.Instance.GetService().DailyHasSavedProgress = true;
            }
        }

        /// <summary>
        /// Appends the extra word to the saved list of the current mode; unlike SaveFillWord it
        /// writes no grid flags, since extra words occupy no cells.
        /// </summary>
        public void SaveFoundExtraWords(string word)
        {
            if (GameLogic.Instance.Type == GameLogic.GameType.Normal)
            {
                UserData.Instance.GetService().FoundExtraWords.Add(word);
                UserData.Instance.GetService().HasSavedProgress = true;
                Debug.Log("SaveFoundExtraWords " + word + " now is " + UserData.Instance.GetService().FoundExtraWords.Count);
            }
            else
            {
                UserData.Instance.GetService().DailyFoundExtraWords.Add(word);
                UserData.Instance.GetService().DailyHasSavedProgress = true;
                Debug.Log("SaveFoundExtraWords " + word + " now is " + UserData.Instance.GetService().DailyFoundExtraWords.Count);
            }
        }

        /// <summary>
        /// Destroys each cell's background and letter object and empties filledWords. cellTable,
        /// answerInfo, hintCount and foundExtraWords are left as they are.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < cellRow; i++)
            {
                for (int j = 0; j < cellCol; j++)
                {
                    if (cellTable[i, j] != null)
                    {
                        GameObject.Destroy(cellTable[i, j].cellBg);
                        GameObject.Destroy(cellTable[i, j].letter);
                    }
                }
            }

            filledWords.Clear();
        }

        /// <summary>
        /// Plays the extra-word sound and records the word both in the session list and in the
        /// saved list.
        /// </summary>
        public void ProcessFoundExtraWord(string checkWord)
        {
            AudioManager.Instance.PlayAudioEffect("extra word");
            foundExtraWords.Add(checkWord);
            SaveFoundExtraWords(checkWord);
        }

        /// <summary>
        /// Counts one more extra word for the level reward. If the count has reached the
        /// requirement of ExtraWordLevel and that level's reward was already taken, it moves on to
        /// the next reward level. It then punches the prize button and shows the reward animation
        /// once the requirement is met.
        /// </summary>
        public void ProcessFindExtraWordEnd()
        {
            UserData.Instance.GetService().LevelExtraWordFound++;
            Debug.Log("LevelExtraWordFound " + UserData.Instance.GetService().LevelExtraWordFound);

            // The level is read before the possible increment below, so the second requirement
            // check still uses the same threshold. Example: level 2 needs 5 words and its reward
            // was taken; the fifth word raises ExtraWordLevel to 3, and the check against level
            // 2's requirement still plays the prize animation.
            int progressLevel = UserData.Instance.GetService().ExtraWordLevel;
            if (UserData.Instance.GetService().LevelExtraWordFound >= ExtraWordConfig.GetRequiredWord(progressLevel) && UserData.Instance.GetService().ExtraWordRewardedLevel == UserData.Instance.GetService().ExtraWordLevel)
            {
                Debug.Log("Already get reward enter level " + UserData.Instance.GetService().ExtraWordLevel);
                UserData.Instance.GetService().ExtraWordLevel++;
            }

            GameObject.Destroy(extraWordObject, 3f);
            if (!UserData.Instance.GetService().FirstExtraWordTriggered)
            {
                UserData.Instance.GetService().FirstExtraWordTriggered = true;
            }

            // iTween reads its options from the hashtable: a punch of 0.16 on x and y lasting 0.6
            // seconds.
            Hashtable h = new Hashtable();
            h.Add("amount", new Vector3(0.16f, 0.16f, 0));
            h.Add("time", 0.6f);
            iTween.PunchScale(GameSceneUIManager.Instance.prizeBtn, h);

            // The prize button is switched on only at tutorial progress 6; at other stages its
            // active state is left as it was.
            if (UserData.Instance.GetService().TutorialProgress == 6)
            {
                GameSceneUIManager.Instance.prizeBtn.SetActive(true);
            }

            // Below the requirement the availability light is switched off instead.
            if (UserData.Instance.GetService().LevelExtraWordFound >= ExtraWordConfig.GetRequiredWord(progressLevel))
            {
                Debug.Log("show reward available");
                GameSceneUIManager.Instance.DisplayPrizeAnim();
                AudioManager.Instance.PlayAudioEffect("extra_full");
                Timer.Schedule(this, 0.5f, () =>
                {
                    AudioManager.Instance.PlayAudioEffect("extra_full_coins");
                });
            }
            else
            {
                GameSceneUIManager.Instance.availableLight.SetActive(false);
            }
        }

        public void CheckAnswer1(string word)
        {
            string[] allWords = GameLogic.Instance.LevelData.Answers;
            string[] extraWords = GameLogic.Instance.LevelData.ExtraWords;

            if (allWords.Contains(word))
            {
                FindWord();
            }

            if (extraWords.Contains(word))
            {
                FindExtraWord();
            }

            if (filledWords.Contains(word) || foundExtraWords.Contains(word))
            {
                FindExistWord();
            }
        }

        public void FindWord()
        {

        }

        public void FindExtraWord()
        {

        }

        public void FindExistWord()
        {

        }

        /// <summary>
        /// Judges one swiped word against the level. The four outcomes are tried in order: a new
        /// answer, a new extra word (only when CollectExtraWord is on), a word already found, and
        /// anything else as wrong. Only a new answer gets past the if-chain. It then reveals the
        /// word's cells, pays for stars, promotes crossing words, saves progress, handles the daily
        /// butterfly and checks for completion.
        /// </summary>
        public void CheckAnswer(string checkWord)
        {
            Debug.Log("check answer for word " + checkWord);
            // Any word longer than one letter breaks a run of one-letter taps, whatever the
            // outcome.
            if (checkWord.Length > 1)
            {
                clickOnlyOneWord = 0;
            }
            // An empty swipe changes nothing else: no combo, no tips, no saving.
            if (checkWord == string.Empty)
            {
                return;
            }

            // if the swiped word is level coinword, achievement event +1
            if (checkWord == GameLogic.Instance.LevelData.CoinWord)
            {
                // Counted on every swipe of the coin word, before the word is judged, so repeats
                // of it count too.
                AchievementManager.Instance.AchievementProgressForward(Constants.TypeCoinWordFound, 1);
            }

            // if the swiped word is the right answer and has not been found yet
            if (GameLogic.Instance.LevelData.Answers.Contains(checkWord) && !filledWords.Contains(checkWord))
            {
                // Tutorial gates come first. A gate can reject a correct answer with the
                // wrong-word feedback and return before any combo or reveal happens.
                Debug.Log(UserData.Instance.GetService().Level);
                Debug.Log(UserData.Instance.GetService().TutorialProgress);
                Debug.Log(checkWord);

                if (TutorialManager.Instance != null && Tutorial1.Instance != null)
                {
                    // At level 1 or below with tutorial progress 0, HOW is refused so the player
                    // follows the tutorial order; WHO is accepted and brings up step two, and at
                    // progress 1 HOW finishes the tutorial.
                    if (UserData.Instance.GetService().Level <= 1 && UserData.Instance.GetService().TutorialProgress == 0 && checkWord == "HOW")
                    {
                        textPreview.SetWrongColor();
                        textPreview.FadeOut();
                        LineDrawer.instance.RestoreLetterScales("Error");
                        Debug.Log("Please follow the tutorial!");

                        return;
                    }
                    else if (UserData.Instance.GetService().Level <= 1 && UserData.Instance.GetService().TutorialProgress == 0 && checkWord == "WHO")
                    {
                        Debug.Log("Show t1 step 2!");
                        Tutorial1.Instance.gameObject.SetActive(false);
                        // The tutorial is hidden now and shown again 0.6 seconds later on its
                        // second step, after the reveal below has started.
                        Timer.Schedule(this, 0.6f, () =>
                        {
                            Tutorial1.Instance.gameObject.SetActive(true);
                            if (Tutorial1.Instance != null)
                            {
                                Tutorial1.Instance.ShowStepTwo();
                            }
                        });
                    }
                    else if (UserData.Instance.GetService().Level <= 1 && UserData.Instance.GetService().TutorialProgress == 1 && checkWord == "HOW")
                    {
                        TutorialManager.Instance.FinishTutorial();
                    }
                }

                // While the daily tutorial exists, only the butterfly's word is accepted; any
                // other correct answer is refused with the wrong-word feedback.
                if (TutorialDailyGame.Instance != null)
                {
                    if (checkWord != currButterflyWord)
                    {
                        textPreview.SetWrongColor();
                        textPreview.FadeOut();
                        LineDrawer.instance.RestoreLetterScales("Error");
                        Debug.Log("Please follow the tutorial!");
                        return;
                    }
                    else
                    {
                        TutorialDailyGame.Instance.ShowStepTwo();
                    }
                }

                Debug.Log("right");

                // ShowCheer reads the new combo, so the increment must come before it.
                currHit++;

                GlobalVariables.CurrWrongCombo = 0;
                ShowCheer();
                AchievementManager.Instance.AchievementProgressForward(Constants.TypeWordFound, 1);
            }
            // else if the swiped word is an extra word and has not been found yet
            else if (GameLogic.Instance.CollectExtraWord && GameLogic.Instance.LevelData.ExtraWords != null && GameLogic.Instance.LevelData.ExtraWords.Contains(checkWord) && !foundExtraWords.Contains(checkWord))
            {
                // An extra word is not shown in the grid, so after recording it the method returns
                // with no cell changes.
                Debug.Log("Find Extra Word");
                LineDrawer.instance.RestoreLetterScales("Right");

                currHit++;
                GlobalVariables.CurrWrongCombo = 0;
                AchievementManager.Instance.AchievementProgressForward(Constants.TypeExtraWordFound, 1);
                // While tutorial step 4 is current, the word is held in currCheckWord and the
                // tutorial is shown instead of recording it, so it does not enter foundExtraWords
                // here.
                if (TutorialManager.Instance == null || !TutorialManager.Instance.CheckCurrentTutorial(4))
                {
                    textPreview.FadeOut();
                    ProcessFoundExtraWord(checkWord);
                    textPreview.SetValidColor();
                    textPreview.ShowExtraWordAnime();
                    ShowCheer();
                }
                else
                {
                    currCheckWord = checkWord;
                    textPreview.SetValidColor();
                    TutorialManager.Instance.ShowTutorial();

                }

                // The combo is saved on this early return because the shared save at the end is
                // not reached.
                UserData.Instance.GetService().CurrentHit = currHit;
                return;
            }
            // else if the swiped word is already been found
            else if (filledWords.Contains(checkWord) || foundExtraWords.Contains(checkWord))
            {
                Debug.Log("already found this word");
                // A repeat ends the combo and counts toward the wrong combo; the tip shown says
                // whether it was an answer or an extra word.
                currHit = 0;
                GlobalVariables.CurrWrongCombo++;
                LineDrawer.instance.RestoreLetterScales("Exist");
                textPreview.SetExistColor();
                textPreview.FadeOut();

                if (filledWords.Contains(checkWord))
                {
                    Debug.Log("Found this word!");
                    TopCanvasManager.Instance.ShowTip(Constants.TipFoundWord);
                }
                else if (foundExtraWords.Contains(checkWord))
                {
                    TopCanvasManager.Instance.ShowTip(Constants.TipFoundExtra);
                }
                UserData.Instance.GetService().CurrentHit = currHit;
                return;
            }
            // other situation, means it is a wrong answer.
            else
            {
                // Only words longer than one letter count as wrong and break the combo; single
                // letters are counted toward the tip below instead.
                if (checkWord.Length > 1)
                {
                    currHit = 0;
                    GlobalVariables.CurrWrongCombo++;
                    textPreview.SetWrongColor();
                    AudioManager.Instance.PlayAudioEffect("wrong answer");
                }

                if (!filledWords.Contains(checkWord))
                {
                    LineDrawer.instance.RestoreLetterScales("Error");
                }

                // Example: three one-letter taps with no longer word in between show the tip on
                // the third and reset the count.
                if (checkWord.Length == 1)
                {
                    clickOnlyOneWord++;
                    if (clickOnlyOneWord == 3)
                    {
                        TopCanvasManager.Instance.ShowTip(Constants.TipClickOnlyOne);
                        clickOnlyOneWord = 0;
                    }
                }
                // Example: with answers of lengths 3 and 4, every third five-letter miss outlines
                // a random unfound answer. Correct finds in between do not reset the count.
                if (!GameLogic.Instance.WordsLength.Contains(checkWord.Length) && checkWord.Length != 1)
                {
                    Debug.Log("You have to swipe the right letters");
                    wrongLength++;
                    if (wrongLength == 3)
                    {
                        ShowTipRegion();
                        wrongLength = 0;
                    }
                }

                textPreview.FadeOut();
                UserData.Instance.GetService().CurrentHit = currHit;
                return;
            }

            // if the swiped answer is checked right, update some status and UI elements
            UserData.Instance.GetService().CurrentHit = currHit;

            // The first two finds of a combo play the normal sound; from the third in a row the
            // combo sound plays.
            if (currHit <= 2)
            {
                AudioManager.Instance.PlayAudioEffect("answer");
            }
            else
            {
                AudioManager.Instance.PlayAudioEffect("3 times right");
            }
            // A cell with a star pays out straight away and loses its star.
            foreach (var item in answerInfo[checkWord])
            {
                if (item.coin != null)
                {
                    // Each starred cell pays the LetterCoin price with one flying coin, starting
                    // at that cell's letter.
                    doRewardCoin(GameConfig.Prices[GameConfig.LetterCoin], item, 1);
                    GameObject.Destroy(item.coin);
                    item.coin = null;
                }
                // A letter already visible (revealed by a hint) is shrunk to zero and regrown at
                // full opacity. A hidden one is switched on and tweened to unit scale. Both paths
                // spawn the star effect and mark the cell filled.
                if (item.letter.activeSelf)
                {
                    item.letter.transform.localScale = new Vector3(0f, 0f, 1f);
                    Color c = item.letter.GetComponent<Image>().color;
                    c.a = 1f;
                    item.letter.GetComponent<Image>().color = c;
                    iTween.ScaleTo(item.letter, iTween.Hash("speed", 2.8f, "easeType", iTween.EaseType.easeOutBack, "scale", new Vector3(1, 1, this.transform.localScale.z)));
                    Vector3 starPosition = item.letter.transform.position;
                    GameObject starEffect = Instantiate(wordStarEffect, item.letter.transform.parent);
                    starEffect.transform.position = starPosition;
                    Vector3 wordStarScale = starEffect.transform.localScale;
                    // The particle child is scaled to 2 * effect scale * cellSize / 100 on each
                    // axis; with effect scale 1 and cellSize 120 that is 2.4.
                    starEffect.transform.Find("fsg1").Find("lizi1").localScale = new Vector3(2 * wordStarScale.x * cellSize / 100, 2 * wordStarScale.y * cellSize / 100, 2 * wordStarScale.z * cellSize / 100);
                    GameObject.Destroy(starEffect, 3f);
                    item.filled = true;
                }
                else
                {
                    item.letter.SetActive(true);
                    GameObject starEffect = Instantiate(wordStarEffect, item.letter.transform.parent);
                    starEffect.transform.position = item.letter.transform.position;
                    Vector3 wordStarScale = starEffect.transform.localScale;
                    starEffect.transform.Find("fsg1").Find("lizi1").localScale = new Vector3(2 * wordStarScale.x * cellSize / 100, 2 * wordStarScale.y * cellSize / 100, 2 * wordStarScale.z * cellSize / 100);
                    GameObject.Destroy(starEffect, 3f);
                    iTween.ScaleTo(item.letter, iTween.Hash("speed", 2.8f, "easeType", iTween.EaseType.easeOutBack, "scale", new Vector3(1, 1, this.transform.localScale.z)));
                    item.filled = true;
                }
            }

            // Letter highlights on the swipe pad are restored with the right-answer style once all
            // cells are revealed.
            LineDrawer.instance.RestoreLetterScales("Right");

            // Runs before the word joins filledWords so crossing words finished by these letters
            // get promoted. The swiped word itself is skipped there because all its cells are now
            // filled, leaving none that is hinted but unfilled.
            CheckFillWords();
            filledWords.Add(checkWord);
            SaveFillWord(checkWord);
            SaveHints();
            // The found word stops being a hint candidate; the saved offsets are rewritten at
            // once.
            hintCount.Remove(checkWord);
            SaveHintCount();

            textPreview.SetAnswerColor();
            textPreview.FadeOut();

            if (GameLogic.Instance.Type == GameLogic.GameType.DailyChallenge)
            {
                // In the daily mode, finding some other word that covers the butterfly's cell also
                // collects the butterfly, unless its word is now covered too: MoveButterfly collects
                // it then. MoveButterfly then picks its next spot.
                if (checkWord != currButterflyWord)
                {
                    // The butterfly cell check uses the cell list of the word just found.
                    List<Cell> currAnswerInfo = answerInfo[checkWord];
                    if (currAnswerInfo.Contains(currButterflyCell) && !CheckIfWordFilled(currButterflyWord))
                    {
                        FlyToTop();
                    }
                }

                // Runs after any FlyToTop above, so the butterfly either moves to its word's next
                // hidden letter or, once that word is covered, is collected and moved on.
                MoveButterfly();
            }

            Debug.Log("filledWords.Count " + filledWords.Count);
            Debug.Log("GameLogic.Instance.LevelData.Answers.Length " + GameLogic.Instance.LevelData.Answers.Length);

            // Completion depends on every cell's letter object being active, whether revealed by
            // swipe or by hint.
            if (IsAllCellFilled())
            {
                CheckGameComplete();
            }
        }

        /// <summary>
        /// Outlines one random unfound answer. Each of its cells gets a tip box at 95% of the cell
        /// background's size, raised 3.2 units, which fades to transparent over 0.6 seconds after a
        /// 1 second delay and then destroys itself. At least one answer must still be unfound.
        /// </summary>
        private void ShowTipRegion()
        {
            string word = FindRandomUnfilledWord();
            for (int i = 0; i < word.Length; i++)
            {
                var region = Instantiate(Resources.Load("Prefabs/UI/Widgets/TipRegionBox")) as GameObject;
                var letterBg = answerInfo[word][i].cellBg;
                region.transform.SetParent(letterBg.transform, false);
                region.transform.localPosition = new Vector3(0, 3.2f, 0);
                var LetterSize = letterBg.GetComponent<RectTransform>().sizeDelta;
                region.GetComponent<RectTransform>().sizeDelta = LetterSize * 0.95f;
                TweenCallback cb = () =>
                {
                    Destroy(region);
                };
                // DOTween fades the box's alpha and runs the callback when the fade finishes,
                // which destroys the box.
                region.GetComponent<Image>().DOFade(0f, 0.6f).SetDelay(1f).OnComplete(cb);
            }
        }

        /// <summary>
        /// Sizes and places a region object over the whole word: word length times cellSize along
        /// the word and cellSize across it, plus 3 units of padding. The centre is the midpoint of
        /// the first and last cells' world positions.
        /// </summary>
        public void GetRegion(string word, GameObject region)
        {
            int x1 = answerInfo[word][0].col;
            int y1 = answerInfo[word][0].row;
            int x2 = answerInfo[word][word.Length - 1].col;
            int y2 = answerInfo[word][word.Length - 1].row;
            Debug.Log(y1 + ", " + x1);
            Debug.Log(y2 + ", " + x2);
            Cell cell1 = cellTable[y1, x1];
            Cell cell2 = cellTable[y2, x2];
            float v_width = word.Length * cellSize;
            float v_height = word.Length * cellSize;
            // When the screen's height-to-width ratio is at most 16:9, the length is scaled by
            // (width / height) / 0.5625. Example: 1536 by 2048 gives 0.75 / 0.5625 = 1.333, so a
            // 4-letter word at cellSize 100 spans 533 instead of 400.
            float heightToWidth = (float)Screen.height / (float)Screen.width;
            if (heightToWidth <= 16f / 9f)
            {
                v_height = v_height / 0.5625f * ((float)Screen.width / (float)Screen.height);
                v_width = v_width / 0.5625f * ((float)Screen.width / (float)Screen.height);
            }
            Debug.Log(v_height + "," + v_width);
            // First and last cells within 0.1 world units horizontally means the word runs down a
            // column, so the box is made tall; otherwise it is made wide.
            if (cell2.cellBg.transform.position.x - cell1.cellBg.transform.position.x <= 0.1f)
            {
                region.GetComponent<RectTransform>().sizeDelta = new Vector2(cellSize + 3, v_width);
            }
            else
            {
                region.GetComponent<RectTransform>().sizeDelta = new Vector2(v_height + 3, cellSize);
            }
            // The midpoint of the first and last cells is the word's centre for either direction;
            // y is nudged up by cellSize / 4000.
            float regionX = (cell1.cellBg.transform.position.x + cell2.cellBg.transform.position.x) / 2;
            float regionY = (cell1.cellBg.transform.position.y + cell2.cellBg.transform.position.y) / 2;
            region.transform.position = new Vector3(regionX, regionY + cellSize / 100 / 40);
        }

        /// <summary>
        /// Returns true when every cell's letter object is active; hinted letters at 60% opacity
        /// count as shown. The filled flags are not consulted, and a grid with no cells returns
        /// true.
        /// </summary>
        private bool IsAllCellFilled()
        {
            bool ret = true;
            for (int i = 0; i < cellRow; i++)
            {
                for (int j = 0; j < cellCol; j++)
                {
                    if (cellTable[i, j] != null && (!cellTable[i, j].letter.activeSelf))
                    {
                        ret = false;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Sets the global flag before starting the coin flight from the cell's letter to the coin
        /// counter image; while the flag is true, CheckGameComplete does nothing.
        /// </summary>
        private void doRewardCoin(int rewardNum, Cell cell, int coinNum = 3)
        {
            GlobalVariables.FlyCoinWhenFinishLevel = true;
            TopCanvasManager.Instance.ShowRewardCoin(cell.letter.transform.position, Functions.Instance.GetCurrentCoinImage().transform.position, 0f, rewardNum, coinNum);
        }

        /// <summary>
        /// Shows a cheer banner from a combo of 2 upwards. Word sprite index is combo - 1, capped
        /// at 5. Banner index is 1 up to combo 3, combo - 2 for 4 to 6, and 4 above. Example: combo
        /// 4 picks word 3 and banner 2; combo 9 picks word 5 and banner 4.
        /// </summary>
        public void ShowCheer()
        {
            Debug.Log("Current combo is: " + currHit);
            if (currHit >= 2)
            {
                cheerDisplaying = true;
                GameObject cheer = Instantiate(Resources.Load("Prefabs/Game/Cheer"), TopCanvasManager.Instance.gameObject.transform) as GameObject;

                Image cheerWord = cheer.transform.Find("CheerWord").GetComponent<Image>();
                if (currHit <= 6)
                {
                    Sprite sprite = Resources.Load<Sprite>("Textures/Element1/" + "jiliziti_" + (currHit - 1));
                    cheerWord.sprite = sprite;
                    // The image is resized to the sprite's own pixel size so each cheer sprite
                    // shows undistorted.
                    cheerWord.rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
                }
                else if (currHit > 6)
                {
                    Sprite sprite = Resources.Load<Sprite>("Textures/Element1/" + "jiliziti_" + 5);
                    cheerWord.sprite = sprite;
                    cheerWord.rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
                }

                Image cheerBanner = cheer.transform.Find("CheerBanner").GetComponent<Image>();
                if (currHit <= 3)
                {
                    string path = "Textures/Element1/" + "jilipiaodai_" + 1;
                    Sprite sprite = Resources.Load<Sprite>(path);
                    cheerBanner.sprite = sprite;
                }
                else if (currHit > 3 && currHit <= 6)
                {
                    string path = "Textures/Element1/" + "jilipiaodai_" + (currHit - 2);
                    Sprite sprite = Resources.Load<Sprite>(path);
                    cheerBanner.sprite = sprite;
                }
                else
                {
                    string path = "Textures/Element1/" + "jilipiaodai_" + 4;
                    Sprite sprite = Resources.Load<Sprite>(path);
                    cheerBanner.sprite = sprite;
                }
                cheer.SetActive(true);
                // cheerDisplaying is cleared after 0.8 seconds, while the banner object itself
                // lives for 3 seconds.
                Timer.Schedule(this, 0.8f, () =>
                {
                    cheerDisplaying = false;
                });
                GameObject.Destroy(cheer, 3f);
            }
        }

        /// <summary>
        /// Finishes the level once all letters are shown and no coin flight is flagged. It disables
        /// touch and empties the session's extra-word list, and in the daily mode it also adds
        /// beanNum to the saved beans and marks the day's challenge done. It then turns off the
        /// hint button and hands control to GameLogic.OnComplete.
        /// </summary>
        public void CheckGameComplete()
        {
            // Both callers of this method test IsAllCellFilled first; the test here also covers
            // CreateFromProgress.
            if (IsAllCellFilled() && !GlobalVariables.FlyCoinWhenFinishLevel)
            {
                GameLogic.Instance.touchEnabled = false;
                Debug.Log("check level complete");
                Debug.Log(beanNum.ToString());
                foundExtraWords.Clear();
                if (GameLogic.Instance.Type == GameLogic.GameType.DailyChallenge)
                {
                    // beanNum keeps the value FlyToTop last set; it stays 0 if no threshold was
                    // reached in this session.
                    UserData.Instance.GetService().BeanNum += beanNum;
                    UserData.Instance.GetService().IfDailyCompleted = true;
                    if (!UserData.Instance.GetService().IfFirstDailyGameCompleted)
                    {
                        UserData.Instance.GetService().IfFirstDailyGameCompleted = true;
                    }
                    Functions.Instance.UmengAnalysis("FinishDailyChalange");
                }

                GameSceneUIManager.Instance.ToggleSelectBtnClickEvents("Hint", false);
                GameLogic.Instance.OnComplete();
            }
        }

        /// <summary>
        /// Reveals one letter as a hint. Each open answer's offset first skips past leading cells
        /// already revealed. Then either the lowest-offset word or the daily butterfly's cell is
        /// revealed at 60% opacity. Afterwards every answer is checked for promotion and the
        /// offsets and hint flags are saved.
        /// </summary>
        public void ShowHint()
        {
            Debug.Log("show hint hintCount " + hintCount.Count);
            Debug.Log("Current combo is: " + currHit);
            // Keys are copied to a list because the loop below changes values in hintCount.
            List<string> hintSelector = new List<string>(hintCount.Keys);
            foreach (var word in hintSelector)
            {
                // Moves the offset forward over revealed cells and stops at the first hidden one.
                // Example: STAR with S hinted, T filled and A hidden moves from offset 0 to 2.
                for (int i = hintCount[word]; i < word.Length; i++)
                {
                    if (answerInfo[word][i].filled || answerInfo[word][i].hinted)
                    {
                        // Keeps the offset at most the word's length, so a fully revealed word
                        // ends with offset equal to its length.
                        if (hintCount[word] < word.Length)
                        {
                            hintCount[word]++;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // An empty hintCount means every answer has been found, so the hint does nothing.
            if (hintCount.Count > 0)
            {
                if (GameLogic.Instance.Type == GameLogic.GameType.Normal || currButterflyWord == string.Empty)
                {
                    // Normal mode, and the daily once its butterfly is gone, hints the word with the
                    // lowest offset among those with a letter left. On a tie, the word met first in
                    // the dictionary's order is picked.
                    var first = hintCount.Where(kvp => kvp.Value < kvp.Key.Length).OrderBy(kvp => kvp.Value).First();
                    Debug.Log("Hint Word " + first.Key + " Hint Offset " + hintCount[first.Key]);
                    // The offset indexes the word's cell list, giving the grid position of the
                    // letter to reveal.
                    int i = answerInfo[first.Key][hintCount[first.Key]].row;
                    int j = answerInfo[first.Key][hintCount[first.Key]].col;
                    cellTable[i, j].hinted = true;
                    Debug.Log("set hint for " + i + j);
                    hintCount[first.Key]++;
                    cellTable[i, j].letter.SetActive(true);
                    Color c = cellTable[i, j].letter.GetComponent<Image>().color;
                    c.a = 0.6f;
                    cellTable[i, j].letter.GetComponent<Image>().color = c;
                    if (cellTable[i, j].coin != null)
                    {
                        GameObject.Destroy(cellTable[i, j].coin);
                        cellTable[i, j].coin = null;
                    }
                    iTween.ScaleTo(cellTable[i, j].letter, iTween.Hash("speed", 2.8f, "easeType", iTween.EaseType.easeOutBack, "scale", new Vector3(1, 1, this.transform.localScale.z)));
                    AudioManager.Instance.PlayAudioEffect("hint");

                    // Pays by isCoinLetter, which stays set after the star above is destroyed, so
                    // a hinted star cell still pays one coin.
                    if (cellTable[i, j].isCoinLetter)
                    {
                        doRewardCoin(GameConfig.Prices[GameConfig.LetterCoin], cellTable[i, j], 1);
                    }
                }
                else
                {
                    // In the daily mode with a butterfly, the hint reveals the butterfly's cell
                    // instead and raises that word's offset by one; MoveButterfly then runs 0.1
                    // seconds later by name.
                    Debug.Log(currButterflyWord);
                    currButterflyCell = answerInfo[currButterflyWord][currButterflyWordIndex];
                    currButterflyCell.hinted = true;
                    hintCount[currButterflyWord]++;
                    currButterflyCell.letter.SetActive(true);
                    Color c = currButterflyCell.letter.GetComponent<Image>().color;
                    c.a = 0.6f;
                    currButterflyCell.letter.GetComponent<Image>().color = c;
                    iTween.ScaleTo(currButterflyCell.letter, iTween.Hash("speed", 2.8f, "easeType", iTween.EaseType.easeOutBack, "scale", new Vector3(1, 1, this.transform.localScale.z)));
                    AudioManager.Instance.PlayAudioEffect("hint");

                    Invoke("MoveButterfly", 0.1f);
                }

                // Every answer is checked, so a hint that uncovers the last letter of one or two
                // crossing words promotes them all.
                foreach (var item in answerInfo)
                {
                    CheckAndFillWord(item);
                }
                // Saved after the promotions above so the stored offsets and hinted flags reflect
                // words just found.
                SaveHintCount();
                SaveHints();

                if (IsAllCellFilled())
                {
                    CheckGameComplete();
                }
            }
        }

        /// <summary>
        /// Promotes an answer whose cells are all revealed, when at least one cell is only hinted.
        /// Words revealed purely by swiping or crossing finds are left alone. Promotion makes the
        /// hinted letters full-opacity filled ones, raises the combo and counts achievements. It
        /// also records the word in both found lists and drops it from hintCount.
        /// </summary>
        public void CheckAndFillWord(KeyValuePair<string, List<Cell>> word)
        {
            bool isWordFill = true;
            bool isWordFillHint = false;
            // Example: SUN with S filled by a crossing word and U and N hinted has every cell
            // revealed and one hinted-only cell, so it is promoted.
            for (int i = 0; i < word.Value.Count; i++)
            {
                if (!word.Value[i].hinted && !word.Value[i].filled)
                {
                    isWordFill = false;
                }
                if (word.Value[i].hinted && !word.Value[i].filled)
                {
                    isWordFillHint = true;
                }
            }
            if (isWordFill && isWordFillHint)
            {
                Debug.Log("word " + word.Key + " save hint fill word");
                for (int i = 0; i < word.Value.Count; i++)
                {
                    // Stars on a word completed by hints are removed without paying out.
                    if (cellTable[word.Value[i].row, word.Value[i].col].coin != null)
                    {
                        GameObject.Destroy(cellTable[word.Value[i].row, word.Value[i].col].coin);
                        cellTable[word.Value[i].row, word.Value[i].col].coin = null;
                    }
                    Color c = word.Value[i].letter.GetComponent<Image>().color;
                    c.a = 1f;
                    word.Value[i].letter.GetComponent<Image>().color = c;
                    cellTable[word.Value[i].row, word.Value[i].col].filled = true;
                    // Clearing hinted stops the word from being promoted twice; the next SaveHints
                    // stores the change.
                    cellTable[word.Value[i].row, word.Value[i].col].hinted = false;

                    word.Value[i].letter.transform.localScale = new Vector3(0f, 0f, 1f);
                    Vector3 starPosition = word.Value[i].letter.transform.position;
                    GameObject starEffect = Instantiate(wordStarEffect, canvas.transform);
                    starEffect.transform.position = starPosition;
                    Debug.Log("Letter scale is: " + Pan.Instance.letterScale.x + ", " + Pan.Instance.letterScale.y + ", " + Pan.Instance.letterScale.z);
                    Vector3 wordStarScale = starEffect.transform.localScale;
                    starEffect.transform.Find("fsg1").Find("lizi1").localScale = new Vector3(2 * wordStarScale.x * cellSize / 100, 2 * wordStarScale.y * cellSize / 100, 2 * wordStarScale.z * cellSize / 100);
                    GameObject.Destroy(starEffect, 4f);
                    iTween.ScaleTo(word.Value[i].letter, iTween.Hash("speed", 2.8f, "easeType", iTween.EaseType.easeOutBack, "scale", new Vector3(1, 1, this.transform.localScale.z)));
                    Debug.Log(word.Value[i]);
                }

                // A hint-completed word counts toward the combo and plays the normal answer sound,
                // just like a swiped answer.
                currHit++;
                UserData.Instance.GetService().CurrentHit = currHit;
                ShowCheer();
                AchievementManager.Instance.AchievementProgressForward(Constants.TypeWordFound, 1);
                if (word.Key == GameLogic.Instance.LevelData.CoinWord)
                {
                    AchievementManager.Instance.AchievementProgressForward(Constants.TypeCoinWordFound, 1);
                }
                AudioManager.Instance.PlayAudioEffect("answer");
                // hintCount is changed here, not answerInfo, so callers looping over answerInfo
                // can call this safely.
                filledWords.Add(word.Key);
                SaveFillWord(word.Key);
                hintCount.Remove(word.Key);
            }
        }

        /// <summary>
        /// Hands each answer whose cells are all revealed to CheckAndFillWord, which applies its
        /// own hinted-only test; item.Key.Length equals the length of the cell list.
        /// </summary>
        private void CheckFillWords()
        {
            foreach (var item in answerInfo)
            {
                bool isWordFill = true;
                for (int i = 0; i < item.Key.Length; i++)
                {
                    if (!item.Value[i].hinted && !item.Value[i].filled)
                    {
                        isWordFill = false;
                    }
                }

                if (isWordFill)
                {
                    CheckAndFillWord(item);
                }
            }
        }

        /// <summary>
        /// True when every cell of the word is hinted or filled; the word must have an answerInfo
        /// entry.
        /// </summary>
        private bool CheckIfWordFilled(string word)
        {
            for (int i = 0; i < word.Length; i++)
            {
                if (!answerInfo[word][i].hinted && !answerInfo[word][i].filled)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Picks uniformly among answers not in filledWords; at least one must remain. A word fully
        /// revealed by crossing finds but not yet found can still be picked.
        /// </summary>
        string FindRandomUnfilledWord()
        {
            string result = string.Empty;
            List<string> tempWordList = new List<string>();
            for (int i = 0; i < GameLogic.Instance.LevelData.Answers.Length; i++)
            {
                string word = GameLogic.Instance.LevelData.Answers[i];
                if (!filledWords.Contains(word))
                {
                    tempWordList.Add(word);
                }
            }

            // The upper bound of the integer Random.Range is exclusive, so every index in the list
            // can come up.
            int wordIndex = UnityEngine.Random.Range(0, tempWordList.Count);
            result = tempWordList[wordIndex];
            Debug.Log("Random Word is: " + result);
            return result;
        }

        /// <summary>
        /// Prefers unfound words that already show a letter and still hide one. It returns an empty
        /// string when there are none.
        /// </summary>
        string FindRandomWordWithAnyBlockFilled()
        {
            string result = string.Empty;
            List<string> tempWordList = new List<string>();
            for (int i = 0; i < GameLogic.Instance.LevelData.Answers.Length; i++)
            {
                string word = GameLogic.Instance.LevelData.Answers[i];
                // Example: SUN with S revealed and U, N hidden qualifies; a word with nothing
                // revealed or everything revealed does not.
                if (!filledWords.Contains(word) && !CheckIfWordFilled(word))
                {
                    for (int j = 0; j < word.Length; j++)
                    {
                        if (answerInfo[word][j].filled || answerInfo[word][j].hinted)
                        {
                            tempWordList.Add(word);
                            break;
                        }
                    }
                }
            }

            if (tempWordList.Count > 0)
            {
                int wordIndex = UnityEngine.Random.Range(0, tempWordList.Count);
                result = tempWordList[wordIndex];
                Debug.Log("Random Word is: " + result);
            }

            return result;
        }

        /// <summary>
        /// Sets up the daily butterfly on a random unfound answer. The first letter is hinted at
        /// 60% opacity and the butterfly sits on the second letter, so the word needs at least two
        /// letters. The word and index are saved for RecoverButterfly. With the daily tutorial
        /// unfinished, the tutorial is opened with its mask over the word.
        /// </summary>
        public void InitButterFly()
        {
            currButterflyWord = FindRandomUnfilledWord();

            if (!UserData.Instance.GetService().IfDailyTutorialCompleted)
            {
                var tutorialDailyGame = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Tutorials/TutorialDailyGame")) as GameObject;
                GetRegion(currButterflyWord, TutorialDailyGame.Instance.mask);
            }

            // Index 1 is the second letter; the first letter, at index 0, is the one hinted just
            // below.
            currButterflyWordIndex = 1;
            currButterflyCell = answerInfo[currButterflyWord][currButterflyWordIndex];
            var firstCellofButterflyWord = answerInfo[currButterflyWord][0];
            // The hint offset stays 0; the next ShowHint skips past this hinted first letter
            // before choosing.
            firstCellofButterflyWord.hinted = true;
            firstCellofButterflyWord.letter.SetActive(true);
            Color c = firstCellofButterflyWord.letter.GetComponent<Image>().color;
            c.a = 0.6f;
            firstCellofButterflyWord.letter.GetComponent<Image>().color = c;
            SaveHintCount();
            SaveHints();

            iTween.ScaleTo(firstCellofButterflyWord.letter, iTween.Hash("speed", 2.8f, "easeType", iTween.EaseType.easeOutBack, "scale", new Vector3(1, 1, this.transform.localScale.z)));
            // The butterfly is placed at z = -5, in front of the grid.
            butterFly = Instantiate(Resources.Load("Prefabs/Game/Butterfly")) as GameObject;
            Vector3 startPosition = answerInfo[currButterflyWord][currButterflyWordIndex].letter.transform.position;
            butterFly.transform.position = new Vector3(startPosition.x, startPosition.y, -5);

            // Saving word and index lets CreateFromDailyProgress put the butterfly back on the
            // same cell.
            UserData.Instance.GetService().CurrentButterflyWord = currButterflyWord;
            UserData.Instance.GetService().CurrentButterflyWordIndex = currButterflyWordIndex;
        }

        /// <summary>
        /// Restores the butterfly on the saved word and index without revealing anything, since the
        /// hinted cells were restored from the saved map. An empty saved word means the butterfly
        /// was already gone.
        /// </summary>
        private void RecoverButterfly()
        {
            currButterflyWord = UserData.Instance.GetService().CurrentButterflyWord;
            currButterflyWordIndex = UserData.Instance.GetService().CurrentButterflyWordIndex;
            if (currButterflyWord == string.Empty)
            {
                return;
            }

            if (!UserData.Instance.GetService().IfDailyTutorialCompleted)
            {
                var tutorialDailyGame = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Tutorials/TutorialDailyGame")) as GameObject;
                GetRegion(currButterflyWord, TutorialDailyGame.Instance.mask);
            }

            // currButterflyCell must be set again so CheckAnswer can tell whether a found word
            // covers the butterfly.
            butterFly = Instantiate(Resources.Load("Prefabs/Game/Butterfly")) as GameObject;
            currButterflyCell = answerInfo[currButterflyWord][currButterflyWordIndex];
            Vector3 startPosition = answerInfo[currButterflyWord][currButterflyWordIndex].letter.transform.position;
            butterFly.transform.position = new Vector3(startPosition.x, startPosition.y, -5);
        }

        /// <summary>
        /// Puts the region back to unit scale and its original local position.
        /// </summary>
        public void ResetWordRegion()
        {
            transform.localScale = Vector3.one;
            gameObject.GetComponent<RectTransform>().localPosition = OriginalPos;
        }

        /// <summary>
        /// If the butterfly's word is covered, the butterfly is collected and moves to a word that
        /// already shows a letter and still hides one. If there is none, it is removed for good.
        /// Otherwise it flies to the next uncovered letter in its current word.
        /// </summary>
        public void MoveButterfly()
        {
            // Example: the butterfly sits on CAT and its last hidden letter is just revealed. CAT
            // is collected, and the butterfly moves to the first hidden cell of a partly revealed
            // answer such as SUN. FlyToTop runs first because it reads the current word and index.
            if (currButterflyWord != string.Empty && CheckIfWordFilled(currButterflyWord))
            {
                FlyToTop();
                Debug.Log("Get Next Word");
                // Returns an empty string when no answer is partly revealed; the loop below then
                // does nothing and the check after it removes the butterfly.
                currButterflyWord = FindRandomWordWithAnyBlockFilled();

                for (int i = 0; i < currButterflyWord.Length; i++)
                {
                    if (!answerInfo[currButterflyWord][i].hinted && !answerInfo[currButterflyWord][i].filled)
                    {
                        currButterflyWordIndex = i;
                        currButterflyCell = answerInfo[currButterflyWord][currButterflyWordIndex];
                        ButterflyMove();
                        var nextPos = currButterflyCell.letter.transform.position;
                        // The butterfly jumps to half a unit right and below the target and flies
                        // in linearly at speed 2; ButterflyStop is called by name on arrival.
                        butterFly.transform.position = new Vector3(nextPos.x + 0.5f, nextPos.y - 0.5f, -5);
                        Vector3 butterflyNewPosition = new Vector3(nextPos.x, nextPos.y, -5);

                        Hashtable h = new Hashtable();
                        h.Add("position", butterflyNewPosition);
                        h.Add("speed", 2f);
                        h.Add("oncompletetarget", this.gameObject);
                        h.Add("oncomplete", "ButterflyStop");
                        h.Add("easeType", iTween.EaseType.linear);
                        iTween.MoveTo(butterFly, h);
                        break;
                    }
                }

                // The saved empty word makes RecoverButterfly skip a restore and ShowHint go back
                // to its normal choice.
                if (currButterflyWord == string.Empty)
                {
                    Destroy(butterFly);
                    UserData.Instance.GetService().CurrentButterflyWord = currButterflyWord;
                    return;
                }
            }
            else
            {
                // The word is not covered yet: the butterfly flies to the first cell still hidden.
                for (int i = 0; i < currButterflyWord.Length; i++)
                {
                    if (!answerInfo[currButterflyWord][i].hinted && !answerInfo[currButterflyWord][i].filled)
                    {
                        currButterflyWordIndex = i;
                        currButterflyCell = answerInfo[currButterflyWord][currButterflyWordIndex];
                        var nextPos = currButterflyCell.letter.transform.position;
                        Vector3 butterflyNewPosition = new Vector3(nextPos.x, nextPos.y, -5);
                        ButterflyMove();

                        Hashtable h = new Hashtable();
                        h.Add("position", butterflyNewPosition);
                        h.Add("speed", 2f);
                        h.Add("oncompletetarget", this.gameObject);
                        h.Add("oncomplete", "ButterflyStop");
                        h.Add("easeType", iTween.EaseType.linear);
                        iTween.MoveTo(butterFly, h);
                        break;
                    }
                }
            }

            // Word and index are saved after every move so a restored daily level starts the
            // butterfly on the same cell.
            UserData.Instance.GetService().CurrentButterflyWord = currButterflyWord;
            UserData.Instance.GetService().CurrentButterflyWordIndex = currButterflyWordIndex;
        }

        /// <summary>
        /// Collects the butterfly. It counts it in ButterflyNum, sets beanNum when the count equals
        /// a threshold in requiredBeans, and sends a copy flying from its cell to the filled end of
        /// the progress bar, where DestroyFlyingButterfly runs.
        /// </summary>
        private void FlyToTop()
        {
            UserData.Instance.GetService().ButterflyNum++;

            int[] requiredBeans = GameSceneUIManager.Instance.requiredBeans;
            // Searched from the last threshold down; a count between thresholds leaves beanNum as
            // it was. Example: thresholds {3, 6, 10} and a sixth butterfly give beanNum 2, and a
            // seventh keeps 2.
            for (int i = requiredBeans.Length - 1; i >= 0; i--)
            {
                if(UserData.Instance.GetService().ButterflyNum == GameSceneUIManager.Instance.requiredBeans[i])
                {
                    beanNum = i + 1;
                    break;
                }
            }

            // The copy starts at the current butterfly cell, so currButterflyWord and its index
            // must still name the collected word.
            GameObject flyingButterfly = Instantiate(Resources.Load("Prefabs/Game/Butterfly")) as GameObject;
            Vector3 startPosition = answerInfo[currButterflyWord][currButterflyWordIndex].letter.transform.position;
            flyingButterfly.transform.position = new Vector3(startPosition.x, startPosition.y, -5);
            flyingButterfly.GetComponent<Animator>().SetBool("moving", true);
            Hashtable h = new Hashtable();
            float fillWidth = fillImg.gameObject.GetComponent<RectTransform>().sizeDelta.x;
            // The target x is the bar's position plus fillAmount * fill width / 100. Example:
            // fillAmount 0.5 and width 400 give an offset of 2 world units.
            Vector3 endPosition = new Vector3(progressBarFill.transform.position.x + fillImg.fillAmount * fillWidth / 100, progressBarFill.transform.position.y, -5);
            h.Add("position", endPosition);
            h.Add("isLocal", false);
            h.Add("oncomplete", "DestroyFlyingButterfly");
            h.Add("oncompletetarget", this.gameObject);
            h.Add("oncompleteparams", flyingButterfly);
            h.Add("easeType", iTween.EaseType.linear);
            h.Add("speed", 6);
            iTween.MoveTo(flyingButterfly, h);
        }

        /// <summary>
        /// Called by name when the flight tween ends, with the flying copy as its parameter. It
        /// raises the butterfly-arrived event, shows a 4-second star effect just right of the
        /// arrival point and destroys the copy.
        /// </summary>
        private void DestroyFlyingButterfly(GameObject flyingButterfly)
        {
            EventManager.Instance.TriggerEvent(Constants.ButterflyFlyComplete);
            GameObject starEffect = Instantiate(wordStarEffect, TopCanvasManager.Instance.transform);
            starEffect.transform.position = new Vector3(flyingButterfly.transform.position.x + 0.1f, flyingButterfly.transform.position.y);
            starEffect.transform.localScale = new Vector3(1, 1, 1);
            GameObject.Destroy(starEffect, 4f);
            Destroy(flyingButterfly);
        }

        /// <summary>
        /// Turns on the moving animation before a flight tween starts; ButterflyStop turns it off
        /// when the tween ends.
        /// </summary>
        private void ButterflyMove()
        {
            if (butterFly.gameObject != null)
            {
                butterFly.GetComponent<Animator>().SetBool("moving", true);
            }
        }

        /// <summary>
        /// Called by name from the MoveTo tweens in MoveButterfly when the butterfly reaches its
        /// letter.
        /// </summary>
        private void ButterflyStop()
        {
            if (butterFly.gameObject != null)
            {
                butterFly.GetComponent<Animator>().SetBool("moving", false);
            }
        }
    }
}
