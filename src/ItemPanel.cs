/*
 * Slides the item panel in or out with one position tween. FinishTweenItemPanel swaps the tween's
 * ends so the next press plays it in reverse. It must be called when the tween ends; otherwise
 * finishShow stays false and every later press is ignored.
 */
using UnityEngine;

public class ItemPanel : MonoBehaviour
{
    [SerializeField]
    private TweenPosition panelTweenPosition;
    private bool finishShow = true;

    public bool isShowing;
    public bool disableButton;

    public void OnReleaseItemButton()
    {
        // Presses are ignored while a slide is running or while disableButton is set.
        if (!finishShow || disableButton) return;

        Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Button02);
        this.isShowing = !isShowing;
        this.finishShow = false;
        this.panelTweenPosition.Reset();
        this.panelTweenPosition.enabled = true;
    }

    public void FinishTweenItemPanel()
    {
        this.finishShow = true;
        Vector3 tempPos = this.panelTweenPosition.to;
        this.panelTweenPosition.to = this.panelTweenPosition.from;
        this.panelTweenPosition.from = tempPos;
        this.panelTweenPosition.enabled = false;
    }

}
