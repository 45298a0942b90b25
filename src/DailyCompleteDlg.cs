using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using ElbeLor.Pelnoro.Core.Level;

/// <summary>
/// Completion screen for the daily puzzle; it has no behaviour beyond the base Dialog.
/// </summary>
public class DailyCompleteDlg : Dialog {
	// Use this for initialization
	protected override void Start () {
        base.Start();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
