using UnityEngine;

/// <summary>
/// One package of the shop: its quantity of coins or gems and its price, from the package data.
/// Clicking it buys the package through the store.
/// </summary>
public class ShopPackage : MonoBehaviour {

	[SerializeField]
	private UILabel quantityLabel;

	[SerializeField]
	private UILabel priceLabel;

	[SerializeField]
	private UISprite unitIcon;

	private string packageKey;

	public void SetupPackage(string packageId) {
		packageKey = packageId;
		Definition def = Manager.PackageConfig.GetDefinitionByInternalKey(packageId);

		// A package of one currency has quantity; a package of both has qtyCoins and qtyGems.
		string quantity = def.GetAttributeValue("quantity");
		if (quantity == null) {
			quantity = def.GetAttributeValue("qtyCoins") + " + " + def.GetAttributeValue("qtyGems");
		}
		quantityLabel.text = quantity;
		priceLabel.text = def.GetAttributeValue("price");
		if (unitIcon != null) {
			unitIcon.spriteName = def.GetAttributeValue("unitType") == "Gems" ? "icon_gems" : "cookie_big";
		}
	}

	void OnClick() {
		Manager.M3Wrapper.PurchasePackage(packageKey);
	}
}
