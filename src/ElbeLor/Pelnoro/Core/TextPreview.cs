using System.Collections;
using ElbeLor.Pelnoro.Core.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ElbeLor.Pelnoro.Core
{
    /// <summary>
    /// Shows the word being swiped above the wheel. Its colour tells the verdict: green for a new
    /// answer, blue for an extra word, yellow for a word already found, red for a wrong one.
    /// </summary>
    public class TextPreview : MonoBehaviour
    {
        public static TextPreview instance;
        public Text text;
        public GameObject letter;
        private string word = string.Empty;
        private static readonly Color Normal = Color.white;
        private static readonly Color Wrong = new Color(0.9f, 0.2f, 0.2f);
        private static readonly Color Valid = new Color(0.2f, 0.5f, 0.95f);
        private static readonly Color Exist = new Color(0.95f, 0.8f, 0.2f);
        private static readonly Color Answer = new Color(0.3f, 0.8f, 0.3f);

        void Awake()
        {
            instance = this;
            text.text = string.Empty;
        }

        /// <summary>
        /// Shows the word as swiped so far, at full opacity and the neutral colour.
        /// </summary>
        public void SetText(string word)
        {
            StopAllCoroutines();
            this.word = word;
            text.text = word;
            text.color = Normal;
        }

        public void SetWrongColor()
        {
            SetColor(Wrong);
        }

        public void SetValidColor()
        {
            SetColor(Valid);
        }

        public void SetExistColor()
        {
            SetColor(Exist);
        }

        public void SetAnswerColor()
        {
            SetColor(Answer);
        }

        private void SetColor(Color c)
        {
            c.a = text.color.a;
            text.color = c;
        }

        public void FadeOut()
        {
            StartCoroutine(Fade());
        }

        /// <summary>
        /// Keeps the word for half a second, then fades it out over a quarter second and clears it.
        /// </summary>
        private IEnumerator Fade()
        {
            yield return new WaitForSeconds(0.5f);
            for (float t = 0; t < 0.25f; t += Time.deltaTime)
            {
                Color c = text.color;
                c.a = 1 - t / 0.25f;
                text.color = c;
                yield return null;
            }
            text.text = string.Empty;
        }

        /// <summary>
        /// Flies each letter of the shown word to the prize button; when the last one lands,
        /// TopCanvasManager hands the word on to WordRegion.ProcessFindExtraWordEnd.
        /// </summary>
        public void ShowExtraWordAnime()
        {
            Vector3 target = GameSceneUIManager.Instance.prizeBtn.transform.position;
            for (int i = 0; i < word.Length; i++)
            {
                letter.name = word[i].ToString();
                letter.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Words/" + word[i]);
                Vector3 start = transform.position + new Vector3((i - (word.Length - 1) / 2f) * 0.3f, 0, 0);
                TopCanvasManager.Instance.ObjectMoveTo(letter, start, target, 0.5f + 0.05f * i);
            }
        }
    }
}
