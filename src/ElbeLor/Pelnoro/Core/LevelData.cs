/*
 * Serializable record of one level, filled from JSON by JsonUtility; WordMap holds a Row-by-Col
 * letter grid stored row by row.
 */
using System;

namespace ElbeLor.Pelnoro.Core
{
    [System.Serializable]
    public class LevelData
    {
        public string BaseLetters;

        public string BaseLetterOrder;

        public int Row;

        public int Col;

        public string[] Answers;

        public string[] ExtraWords;

        public string WordMap;

        public string CoinWord;

        public int WordCoinNum;
    }
}
