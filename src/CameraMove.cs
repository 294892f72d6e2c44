using UnityEngine;

/// <summary>
/// On the main camera: follows its target (the player's hero by default) along x; ChangeTarget
/// points it at another object.
/// </summary>
public class CameraMove : MonoBehaviour
{
	public GameObject target;
	public float followSpeed = 10f;

	private UnitManager unitManager;

	public void Start()
	{
		GameObject core = GameObject.Find("GameCore");
		if (core != null)
			unitManager = core.GetComponent<UnitManager>();
	}

	/// <summary>A unit's holder stands for the unit it holds.</summary>
	public void ChangeTarget(GameObject newTarget)
	{
		Character unit = newTarget.GetComponentInChildren<Character>();
		target = unit != null ? unit.gameObject : newTarget;
	}

	public void Update()
	{
		if (target == null)
		{
			if (unitManager == null || unitManager.SummonedHero == null)
				return;
			target = unitManager.SummonedHero.gameObject;
		}
		Vector3 p = transform.position;
		float step = followSpeed * Time.deltaTime;
		float dx = target.transform.position.x - p.x;
		p.x += Mathf.Clamp(dx, -step, step);
		transform.position = p;
	}
}
