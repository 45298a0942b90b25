using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ElbeLor.Pelnoro.Core
{
    /// <summary>
    /// The letter wheel: the level's letters sit in a circle round the "CenterPoint" child, one child
    /// per letter named by its letter.
    /// </summary>
    public class Pan : MonoBehaviour
    {
        public GameObject letter;
        public Vector3 letterScale = Vector3.one;
        public float radius = 1.2f;
        private Transform centerPoint;

        private static Pan instance;

        public static Pan Instance { get { return instance; } }

        void Awake()
        {
            instance = this;
            centerPoint = transform.Find("CenterPoint");
        }

        /// <summary>
        /// Lays out BaseLetterOrder, or BaseLetters when no order is given.
        /// </summary>
        public void Load(LevelData levelData)
        {
            string letters = string.IsNullOrEmpty(levelData.BaseLetterOrder) ? levelData.BaseLetters : levelData.BaseLetterOrder;
            for (int i = 0; i < letters.Length; i++)
            {
                GameObject go = Instantiate(letter, centerPoint);
                go.name = letters[i].ToString();
                go.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Words/" + letters[i]);
                go.transform.localScale = letterScale;
                go.transform.localPosition = SlotPosition(i, letters.Length);
            }
        }

        public void Clear()
        {
            // Detached first, so the new level's letters are the only children even before the old
            // ones are destroyed at the end of the frame.
            List<Transform> old = new List<Transform>();
            foreach (Transform child in centerPoint)
            {
                old.Add(child);
            }
            foreach (Transform child in old)
            {
                child.SetParent(null);
                Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Deals the letters to the slots in a new random order, never the one they are in; the
        /// children keep the order of their slots, the first at the top.
        /// </summary>
        public void Shuffle()
        {
            List<Transform> letters = new List<Transform>();
            foreach (Transform child in centerPoint)
            {
                letters.Add(child);
            }
            List<Transform> order;
            do
            {
                order = letters.OrderBy(l => Random.value).ToList();
            }
            while (order.SequenceEqual(letters));
            for (int i = 0; i < order.Count; i++)
            {
                order[i].SetSiblingIndex(i);
                iTween.MoveTo(order[i].gameObject, iTween.Hash("position", SlotPosition(i, order.Count), "islocal", true, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad));
            }
        }

        /// <summary>
        /// Slot i of n on the circle, the first at the top, going clockwise.
        /// </summary>
        private Vector3 SlotPosition(int i, int n)
        {
            float angle = Mathf.PI / 2 - 2 * Mathf.PI * i / n;
            return new Vector3(radius * Mathf.Cos(angle), radius * Mathf.Sin(angle), 0);
        }
    }
}
