/*
 * Tracks which UITab is current. Start shows the default tab, and Click hides the previous tab
 * before showing the new one. Both then point the shared drag-contents component at the current
 * tab panel's UIDraggablePanel and reset that panel's position.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
[ExecuteInEditMode]
public class UITabHost : MonoBehaviour {
	
	public UITab CurrentTab { 
		get 
		{ 
			// Reading CurrentTab falls back to the default tab when none is set, and stores it.
			if(currentTab == null)
				currentTab = defaultTab; 
			return currentTab; 
		} 
		set { currentTab = value; }
	}

	[SerializeField] private UITab defaultTab = null;
	[SerializeField] private UIDragPanelContents currentDraggablePanel = null;

	private UITab currentTab;

	void Start ()
	{
		if(defaultTab != null)
		{
			currentTab = defaultTab;
			currentTab.ShowPanel(true);
		}

		if(currentDraggablePanel != null)
		{
			currentDraggablePanel.draggablePanel = currentTab.Panel.GetComponent<UIDraggablePanel>();
			currentDraggablePanel.draggablePanel.ResetPosition();
		}
	}
	
	public void Click(UITab tab)
	{
		if (tab != currentTab)
		{
			if (currentTab != null)
				currentTab.ShowPanel(false);
			
			currentTab = tab;
			currentTab.ShowPanel(true);
		}

		// Rebinding runs even when the current tab is clicked again, so re-clicking it resets its
		// draggable panel's position.
		if(currentDraggablePanel != null)
		{
			currentDraggablePanel.draggablePanel = currentTab.Panel.GetComponent<UIDraggablePanel>();
			currentDraggablePanel.draggablePanel.ResetPosition();
		}
	}

	public void RefreshCurrentTab()
	{
		// Reads the field directly, so CurrentTab's fallback to the default tab does not apply
		// here.
		if (currentTab != null)
			currentTab.ShowPanel(true);
	}
}
