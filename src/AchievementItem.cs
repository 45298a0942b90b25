using UnityEngine;

/// <summary>
/// Carried by the achievement row prefab (Prefabs/UI/Widgets/AchievementItem).
/// </summary>
public class AchievementItem : MonoBehaviour
{
    /// <summary>
    /// iTween's onupdate from AchievementDlg: sets the row's height to each value (120 down to 0)
    /// so a claimed row collapses.
    /// </summary>
    public void Stretch(float height)
    {
        RectTransform rect = GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
    }
}
