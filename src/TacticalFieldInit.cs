using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// This class is attached to the levelGeneration Empty object in LEVEL scenes.
/// It waits until the level is built and the enemies are loaded, then saves the tactical field.
/// </summary>
public class TacticalFieldInit : MonoBehaviour {

    public LevelGenerator lg;
    public SaveManager sm; 
    private Scene scene;
    private LoadSceneMode loadSceneMode;
    private float saveDelay = 0.017f;

    private void Awake() {
        // Subscribed in Awake so the handler is in place before sceneLoaded fires for this scene.
        SceneManager.sceneLoaded += LevelLoadSave;
    }

    private void OnDestroy() {
        SceneManager.sceneLoaded -= LevelLoadSave;
    }

    private void LevelLoadSave(Scene newScene, LoadSceneMode newLoadSceneMode) {
        // Polls every saveDelay (about one frame at 60 fps) until both flags are set. There is no
        // retry limit.
        if(sm.enemyDataLoaded && lg.levelGenerationComplete) {
            Invoke("SaveTacticalFieldToFile", saveDelay);
        } else {
            scene = newScene;
            loadSceneMode = newLoadSceneMode;
            Invoke("DelayLevelLoadSave", saveDelay);
        }
    }

    private void DelayLevelLoadSave() {
        LevelLoadSave(scene, loadSceneMode);
    }
    
    // This is done to allow any map objects that hide/vanish based on player interaction to run before finally saving the new current position.
    private void SaveTacticalFieldToFile() {
        // In any other scene nothing is saved and the handler stays subscribed until this object goes.
        if(SceneManager.GetActiveScene() == SceneManager.GetSceneByName("squareTileShipInterior")) {
            sm.LoadMarineRelationshipData();
            // A further frame passes after the relationship data loads, before the field is
            // written.
            Invoke("SaveCurrentTacticalField", saveDelay);
        }
    }

    private void SaveCurrentTacticalField() {
        sm.SaveGameFromTacticalField();
        // Unsubscribing after the save means later scene loads do not save again through this
        // object.
        SceneManager.sceneLoaded -= LevelLoadSave;
    }
}
