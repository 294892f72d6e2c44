/*
 * A clickable tab that forwards clicks to its UITabHost. When the host selects or deselects it,
 * the tab toggles its panel, restyles its UITabController, and turns its button's isEnabled off
 * while shown.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UITab : MonoBehaviour {
	
	[SerializeField] private UITabHost tabHost = null;
	public UIPanel Panel
	{
		get { return panel; }
	}
	
	[SerializeField] private UIPanel panel = null;
	
	public UITabController TabController {
		get { return tabController; }
		set { tabController = value; }
	}

	[SerializeField] private UITabController tabController = null;
	
	private UIButton uiButton;
	
	private void Awake()
	{
		uiButton = GetComponent<UIButton>();
	}
	
	private void OnClick()
	{
		// Clicks are ignored unless both a host and a panel are assigned.
		if(tabHost != null && panel != null)
			tabHost.Click(this);
	}

	public void ShowPanel(bool show)
	{
		panel.enabled = show;
		Vector3 localPos = panel.transform.localPosition;


		tabController.ShowPanel( show );
		uiButton.isEnabled = !show;
	}

	public void RefreshTab () 
	{
		// Reapplies the shown styling only; the panel and the button are left as they are.
		tabController.ShowPanel( true );
	}
}
