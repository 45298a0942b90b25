using DG.Tweening;
using ElbeLor.Pelnoro.Core;
using UnityEngine;

/// <summary>
/// Base of the game's pop-ups. DialogManager shows and hides them by name; a shown dialog comes to
/// the front and pops in from a slightly smaller scale.
/// </summary>
public class Dialog : MonoBehaviour
{
    private Vector3 designScale;

    protected virtual void Awake()
    {
        designScale = transform.localScale;
    }

    protected virtual void Start()
    {
        Functions.Instance.UpdateCamera(gameObject, "UI", UIConfig.DialogSortingOrder);
    }

    public virtual void Show()
    {
        transform.SetAsLastSibling();
        gameObject.SetActive(true);
        transform.localScale = designScale * 0.8f;
        transform.DOScale(designScale, 0.2f).SetEase(Ease.OutBack);
    }

    public void Hide()
    {
        DOTween.Kill(transform, true);
        gameObject.SetActive(false);
    }

    public virtual void Close()
    {
        Hide();
    }
}
