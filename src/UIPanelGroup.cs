/*
 * Registers itself by GameObject name with Manager.PanelManager on Awake and toggles its child
 * UIPanels and colliders together. Show and Hide set the visible flag and apply it to every panel
 * and collider found at that moment. EnablePanel and DisablePanel flip only the colliders cached
 * in Awake and leave the panels drawn.
 */
using UnityEngine;

public class UIPanelGroup: MonoBehaviour {
	
	public void Awake(){
		Manager.PanelManager.AddPanel( name, this );
		// Cached once, so colliders on children that are inactive now or added later are not
		// touched by EnablePanel or DisablePanel.
		mColliders = GetComponentsInChildren<Collider>();
	}

	public bool Visible
	{
		get { return visible; }
	}
		
	private bool visible = false;
	private Collider[] mColliders = null;

	public void EnablePanel()
	{
		foreach( Collider col in mColliders)
			col.enabled = true;
	}
	
	public void DisablePanel()
	{
		foreach( Collider col in mColliders)
		{
			Debug.Log(NGUITools.GetHierarchy( col.gameObject));
			col.enabled = false;
		}
	}

	public void Hide()
	{
		visible = false;
		VisiblePanel();
	}

	public void Show() 
	{
		visible = true;
		VisiblePanel();
	}

	private void VisiblePanel()
	{
		UIPanel[] panels = GetComponentsInChildren<UIPanel>();
		foreach ( UIPanel panel in panels )
			panel.enabled = visible;

		Collider[] points = GetComponentsInChildren<Collider>();
		foreach (Collider point in points)
			point.enabled = visible;
	}

}
