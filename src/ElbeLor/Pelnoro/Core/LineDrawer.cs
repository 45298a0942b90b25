using System.Collections.Generic;
using UnityEngine;

namespace ElbeLor.Pelnoro.Core
{
    /// <summary>
    /// Turns a swipe over the wheel into a word. Pressing on a letter starts it, moving over further
    /// letters adds them (each at most once; moving back onto the one before removes the last), the
    /// line follows the pointer, and releasing hands the word to WordRegion.CheckAnswer.
    /// </summary>
    public class LineDrawer : MonoBehaviour
    {
        public static LineDrawer instance;
        public float hitRadius = 0.4f;
        private LineRenderer line;
        private readonly List<Transform> chosen = new List<Transform>();

        void Awake()
        {
            instance = this;
            line = GetComponent<LineRenderer>();
            line.positionCount = 0;
        }

        void Update()
        {
            if (!GameLogic.Instance.touchEnabled)
            {
                return;
            }
            Vector3 pointer = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            pointer.z = 0;
            if (Input.GetMouseButtonDown(0))
            {
                Transform letter = LetterAt(pointer);
                if (letter != null)
                {
                    Choose(letter);
                }
            }
            else if (Input.GetMouseButton(0) && chosen.Count > 0)
            {
                Transform letter = LetterAt(pointer);
                if (letter != null && chosen.Count > 1 && letter == chosen[chosen.Count - 2])
                {
                    Unchoose(chosen[chosen.Count - 1]);
                }
                else if (letter != null && !chosen.Contains(letter))
                {
                    Choose(letter);
                }
                DrawLine(pointer);
            }
            else if (Input.GetMouseButtonUp(0) && chosen.Count > 0)
            {
                line.positionCount = 0;
                WordRegion.Instance.CheckAnswer(Word());
            }
        }

        /// <summary>
        /// Puts the chosen letters back to their resting size once the word has been judged
        /// ("Right", "Error" or "Exist"); a wrong word's letters give a small shake first.
        /// </summary>
        public void RestoreLetterScales(string type)
        {
            foreach (Transform letter in chosen)
            {
                if (letter == null)
                {
                    continue;
                }
                letter.localScale = Pan.Instance.letterScale;
                if (type == "Error")
                {
                    iTween.PunchScale(letter.gameObject, iTween.Hash("amount", new Vector3(0.1f, 0.1f, 0), "time", 0.3f));
                }
            }
            chosen.Clear();
        }

        private Transform LetterAt(Vector3 point)
        {
            foreach (Transform letter in Pan.Instance.transform.Find("CenterPoint"))
            {
                Vector3 p = letter.position;
                p.z = 0;
                if (Vector3.Distance(p, point) <= hitRadius)
                {
                    return letter;
                }
            }
            return null;
        }

        private void Choose(Transform letter)
        {
            chosen.Add(letter);
            letter.localScale = Pan.Instance.letterScale * 1.2f;
            AudioManager.Instance.PlayAudioEffect("button");
            TextPreview.instance.SetText(Word());
        }

        private void Unchoose(Transform letter)
        {
            chosen.Remove(letter);
            letter.localScale = Pan.Instance.letterScale;
            TextPreview.instance.SetText(Word());
        }

        private string Word()
        {
            string word = string.Empty;
            foreach (Transform letter in chosen)
            {
                word += letter.name;
            }
            return word;
        }

        /// <summary>
        /// Joins the chosen letters and ends at the pointer.
        /// </summary>
        private void DrawLine(Vector3 pointer)
        {
            line.positionCount = chosen.Count + 1;
            for (int i = 0; i < chosen.Count; i++)
            {
                line.SetPosition(i, chosen[i].position);
            }
            line.SetPosition(chosen.Count, pointer);
        }
    }
}
