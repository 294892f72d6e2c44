/*
 * Moves forward from whichever scene is current: profile selection leads to map selection or,
 * before the tutorial is passed, to the selected hero's opening scene; map selection leads to the
 * upgrade menu, the upgrade menu to the selection menu, and the ending back to map selection.
 */
using UnityEngine;

public class ContinueButton : MonoBehaviour {

	public virtual void OnClick() {
        //button use in user profile scene
        if(Manager.SceneManager.CurrentScene == Scene.UserProfile) {
            
            if(Manager.UserProfileManager.GetSelectedProfile().isPassedTutorial){
                Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MapSelection);
            } else {
                // Hero keys other than Hero1 to Hero3 load nothing.
                string key = Manager.UserProfileManager.GetSelectedHero();

                if(key == "Hero1") {
                    Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.OP_Hero1);
                } else if(key == "Hero2") {
                    Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.OP_Hero2);
                } else if(key == "Hero3") {
                    Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.OP_Hero3);
                }
            }

            //button use in map selection
        } else if(Manager.SceneManager.CurrentScene == Scene.MapSelection) {
			// Choosing a map always sets PVE mode before loading.
			Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVE;
			Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.UpgradeMenu);
        } else if(Manager.SceneManager.CurrentScene == Scene.UpgradeMenu) {
            // The PVP profile is reloaded before the selection menu opens; in scenes not listed
            // here the button does nothing.
            Manager.UserProfileManager.ReloadPVPProfile();
            Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.SelectionMenu);
        } else if(Manager.SceneManager.CurrentScene == Scene.Ending) {
            Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MapSelection);
        }
    }
}
