using UnityEngine;
using System.Collections;

/// <summary>
/// An item. As an effect (added by ItemManager under the item's class name) it acts in
/// TriggerEffect; as a drop on the field (DropItemsManager.LoadItem) it waits its appear time to be
/// picked up with a tap, which adds one to the profile's in-game quantity.
/// </summary>
public class Item : MonoBehaviour
{
	public const float DEFAULT_APPEAR_TIME = 10f;

	private Definition itemDef;
	protected float appearTime = DEFAULT_APPEAR_TIME;
	protected bool isDrop;

	public Definition ItemDef
	{
		get { return itemDef; }
		set { itemDef = value; }
	}

	/// <summary>The item's "affectedValue" as a number (0 without).</summary>
	protected float AffectedValue
	{
		get
		{
			string value = itemDef == null ? null : itemDef.GetAttributeValue("affectedValue");
			return value == null ? 0f : float.Parse(value);
		}
	}

	/// <summary>Acts on the battle; true when it took effect. The plain item has no effect.</summary>
	public virtual bool TriggerEffect(GameEventType eventType, Hashtable args)
	{
		return false;
	}

	/// <summary>Seconds the drop stays on the field before it goes.</summary>
	public void SetAppearTime(float time)
	{
		appearTime = time;
	}

	public void MakeDrop()
	{
		isDrop = true;
	}

	public void Update()
	{
		if (!isDrop)
			return;
		appearTime -= Time.deltaTime;
		if (appearTime <= 0f)
			Destroy(gameObject);
	}

	/// <summary>A tap on the drop picks it up, while its collider is on.</summary>
	public void OnClick()
	{
		if (!isDrop)
			return;
		BoxCollider box = GetComponent<BoxCollider>();
		if (box != null && !box.enabled)
			return;
		isDrop = false;
		GameObject core = GameObject.Find("GameCore");
		PickUp(core == null ? null : core.GetComponent<ItemManager>());
		Destroy(gameObject);
	}

	/// <summary>
	/// One more of the item in the profile, saved (the tutorial grants its own, so not there).
	/// </summary>
	protected virtual void PickUp(ItemManager itemManager)
	{
		if (itemManager != null && itemManager.tutorialMode)
			return;
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		int qty;
		profile.InGameItemQty.TryGetValue(itemDef.Key, out qty);
		profile.InGameItemQty[itemDef.Key] = qty + 1;
		profile.SaveInGameQty();
		if (itemManager != null)
			itemManager.PickedItems.Add(itemDef.Key);
	}
}
