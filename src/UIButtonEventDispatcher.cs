/*
 * Turns NGUI's hover, press, click and double-click messages on this object into C# events that
 * other scripts subscribe to, passing this GameObject as sender. Events fire only while the
 * component is enabled, and a handler with no subscribers is skipped.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Button Event Dispatcher")]
public class UIButtonEventDispatcher : MonoBehaviour {
	// Event delegates triggered by touch actions
	public delegate void EventHandler( GameObject sender );
	public event EventHandler ClickHandler;
	public event EventHandler	MouseOverHandler;
	public event EventHandler	MouseOutHandler;
	public event EventHandler PressHandler;
	public event EventHandler ReleaseHandler;
	public event EventHandler DoubleClickHandler;
	
	private bool mStarted = false;
	/// <summary>
	/// Holds the last hover state so OnEnable can bring listeners back in step.
	/// </summary>
	private bool mHighlighted = false;

	void Start () {
		mStarted = true;
	}

	void OnEnable () {
		// When the object is re-enabled after Start and was highlighted before, the hover state is
		// re-read from UICamera, so a MouseOver or MouseOut fires to match it; before Start this
		// does nothing.
		if (mStarted && mHighlighted) OnHover(UICamera.IsHighlighted(gameObject));
	}

	void OnHover (bool isOver) {
		if (enabled){ 
			if (isOver){
				if(MouseOverHandler != null) MouseOverHandler(gameObject);
			} else {
				if(MouseOutHandler != null) MouseOutHandler(gameObject);
			}
			mHighlighted = isOver;
		}
	}

	void OnPress (bool isPressed){
		if (enabled) {
			if(isPressed){
				if(PressHandler != null) PressHandler(gameObject);
			} else {
				if(ReleaseHandler != null) ReleaseHandler(gameObject);
			}
		}
	}
	
	void OnClick (){
		if (enabled && ClickHandler != null) ClickHandler(gameObject);
	}

	void OnDoubleClick(){
		if (enabled && DoubleClickHandler != null) DoubleClickHandler(gameObject);
	}
}
