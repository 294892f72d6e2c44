/*
 * Styles a tab's icon and label: white at full alpha when shown, half-grey when hidden. Either one
 * may be unassigned and is then skipped; ShowPanel is virtual so subclasses can extend it.
 */
using UnityEngine;

public class UITabController : MonoBehaviour {

	[SerializeField] UISprite tabIcon = null;
	[SerializeField] UILabel tabLabel = null;
	
	public void Start()
	{
	}
	
	public virtual void ShowPanel( bool show )
	{
		if(tabIcon != null)
		{
			if(show)
				tabIcon.color = new Color(1f, 1f, 1f, 1f);
			else 
				tabIcon.color = new Color(0.5f, 0.5f, 0.5f, 1f);
		}
		if(tabLabel != null)
		{
			if(show)
				tabLabel.color = new Color(1f, 1f, 1f, 1f);
			else 
				tabLabel.color = new Color(0.5f, 0.5f, 0.5f, 1f);
		}
	}
}
