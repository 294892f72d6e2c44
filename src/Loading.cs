/*
 * Loading screen: it shows a random icon, starts loading the next scene, and then shows the load
 * progress as a percentage every frame while the load is asynchronous.
 */
using UnityEngine;

public class Loading : MonoBehaviour {
	
	[SerializeField] private tk2dSprite randomIcon;
    [SerializeField] private UILabel progressText;
    private GameObject screenPlaneClone;

	public void Start(){
		if (randomIcon != null) {
            progressText.text = " ";
            // Random.Range with ints excludes the maximum, so the index runs from 0 to Count-1.
            randomIcon.spriteId = Random.Range(0,randomIcon.Collection.Count);
            Manager.SceneManager.LoadNextScene();
		}
	}

	public void Update()
    {
		if(Manager.SceneManager.IsAsync)
		{
        	// For example, a progress of 0.456 shows as "46%".
        	progressText.text = Mathf.RoundToInt(Manager.SceneManager.LoadProgress*100)+"%";
		}
		return;
	}
}
