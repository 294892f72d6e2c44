/*
 * A single selection slot: it holds a definition, shows its icon or a blank, shows a cancel or
 * lock mark, and passes clicks to its handler only when it is clickable and filled.
 */
using UnityEngine;

public class Slot : MonoBehaviour {
    public delegate void ClickSlotHandler(Slot sender);
    public ClickSlotHandler clickHandler;

    /// <summary>
    /// Stays -1 until the three-argument SetupSlot assigns an id.
    /// </summary>
    public int slotId = -1;
    public bool clickable;

    public Animation animation;

    [SerializeField]
    private UISprite cancel;

    [SerializeField]
    private UIImageButton slotButton;

    [SerializeField]
    private Color blankColor = Color.white;

    string BLANK_ICON_NAME = "icon_blank";
    string CANCEL_ICON_NAME = "cross";
    string LOCK_ICON_NAME = "locked_82";

    private Definition def;

    #region Property
    public Definition Def {
        get { return def; }
        set { def = value; }
    }
	#endregion

	private void Start() {
	    UIButtonEventDispatcher buttonEventDispatcher = slotButton.GetComponent<UIButtonEventDispatcher>();
	    if (buttonEventDispatcher != null) {
            buttonEventDispatcher.ClickHandler += HandleSlotButtonClick;
	    }
	}

    /// <summary>
    /// Keeps the current id and handler. It does nothing until a handler has been set by the
    /// three-argument overload.
    /// </summary>
    public void SetupSlot(Definition def) {
        if (clickHandler != null) {
            SetupSlot(def, slotId, clickHandler);
        }
    }

    /// <summary>
    /// A null definition shows the blank icon tinted blankColor and hides the cancel mark.
    /// Otherwise it shows the "icon" attribute in white, shows the cancel mark and plays the
    /// animation forward. All button states share one sprite, and clickable is set back to true,
    /// which drops any earlier lock.
    /// </summary>
    public void SetupSlot(Definition def, int slotId, ClickSlotHandler clickDelegate) {
        this.slotId = slotId;
        this.def = def;
        this.clickHandler = clickDelegate;
        if (def == null) {
            this.slotButton.normalSprite = BLANK_ICON_NAME;
            this.slotButton.target.color = blankColor;
            this.cancel.enabled = false;
        } else {
            this.slotButton.normalSprite = def.GetAttributeValue ("icon");
            this.slotButton.target.color = Color.white;
            this.cancel.enabled = true;
            ActiveAnimation.Play(animation, AnimationOrTween.Direction.Forward);
        }
        this.slotButton.hoverSprite = this.slotButton.normalSprite;
        this.slotButton.pressedSprite = this.slotButton.normalSprite;
        this.slotButton.target.spriteName = slotButton.normalSprite;
        this.slotButton.target.MakePixelPerfect();
        clickable = true;
    }

    /// <summary>
    /// Returns false and changes nothing when the slot is already empty. Otherwise it blanks the
    /// slot, drops the definition and returns true; clickable is left unchanged.
    /// </summary>
    public bool ClearSlot() {
        Debug.Log("ClearSlot:"+slotId);
        if (def == null) {
            return false;
        }
        this.slotButton.normalSprite = BLANK_ICON_NAME;
        this.cancel.enabled = false;
        this.slotButton.hoverSprite = this.slotButton.normalSprite;
        this.slotButton.pressedSprite = this.slotButton.normalSprite;
        this.slotButton.target.spriteName = slotButton.normalSprite;
        this.slotButton.target.color = blankColor;
        this.slotButton.target.MakePixelPerfect();
        def = null;
        return true;
    }

    /// <summary>
    /// Locking swaps the cancel mark for the lock icon and zeroes its rotation. Unlocking restores
    /// the cross sprite but not the rotation.
    /// </summary>
    public void LockSlot(bool isLock) {
        this.clickable = !isLock;
        if (isLock) {
            this.cancel.spriteName = LOCK_ICON_NAME;
            this.cancel.transform.localEulerAngles = Vector3.zero;
        } else {
            this.cancel.spriteName = CANCEL_ICON_NAME;
        }
        this.cancel.MakePixelPerfect();
    }

    /// <summary>
    /// Clicks are ignored while the slot is locked or empty.
    /// </summary>
    private void HandleSlotButtonClick(GameObject sender) {
        if (!clickable) {
            return;
        }
	    if (clickHandler != null && def != null) {
            clickHandler.Invoke(this);
	    }
	}
}
