using UnityEngine;

namespace ElbeLor.Pelnoro.Core.UI
{
    /// <summary>
    /// A button's attention glow, shown while the game nudges the player towards it.
    /// </summary>
    public class ButtonUtilities : MonoBehaviour
    {
        public GameObject effect;

        public void ShowEffect(bool show)
        {
            effect.SetActive(show);
        }
    }
}
