using UnityEngine;

/// <summary>
/// The tutorial battle's manager, as the tutorial's PlayMaker actions use it (the tutorial issue
/// gives it its behaviour).
/// </summary>
public class TutorialManager : MonoBehaviour
{
	public int tutorialSection;
	public int tutorialID;
	public Character enemy;

	public void setArrowPoint(bool show)
	{
	}

	public void showPointer(string pointName)
	{
	}

	public void setupSkill()
	{
	}

	public void setupSummon()
	{
	}
}
