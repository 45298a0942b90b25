using UnityEngine;

namespace ElbeLor.Pelnoro.Core
{
    /// <summary>
    /// One square of the crossword. Its letter stays hidden until its word is found or the letter is
    /// hinted; coin holds the star that covers a coin-word letter.
    /// </summary>
    public class Cell : MonoBehaviour
    {
        public char content;
        public bool filled;
        public bool hinted;
        public bool isCoinLetter;
        public int row;
        public int col;
        public GameObject cellBg;
        public GameObject letter;
        [System.NonSerialized]
        public GameObject coin;

        void Awake()
        {
            letter.SetActive(false);
        }
    }
}
