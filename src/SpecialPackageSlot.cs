using UnityEngine;

/// <summary>
/// The shop's slot for a limited-time offer: holds the offer's package and shows the hours left
/// before the offer ends.
/// </summary>
public class SpecialPackageSlot : MonoBehaviour {

	[SerializeField]
	private UILabel timeLabel;

	private ShopPackage package;

	public ShopPackage Package {
		get { return package; }
	}

	public void SetupSpecialPackage(ShopPackage package, Definition packageDef) {
		this.package = package;
		gameObject.SetActive(true);

		Transform t = package.gameObject.transform;
		t.parent = transform;
		t.localScale = Vector3.one;
		t.localPosition = Vector3.zero;
		package.SetupPackage(packageDef.Key);

		if (timeLabel != null) {
			// retentionPeriod counts hours from the install.
			double hoursLeft = int.Parse(packageDef.GetAttributeValue("retentionPeriod")) - Manager.InstalledTimeSpan.TotalHours;
			timeLabel.text = (int)System.Math.Ceiling(hoursLeft) + "h";
		}
	}
}
