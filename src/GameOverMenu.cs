/*
 * Handles the game-over buttons: retrying hands off to the GeneralManager found by tag in Start,
 * while returning to the main menu hides the banner ad before loading MenuScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameOverMenu : MonoBehaviour
{
    GameObject adGameObject;

    GeneralManager generalManager;

    // Start is called before the first frame update
    void Start()
    {
        // Start needs an object tagged GeneralManager in the scene, since FindWithTag returns null
        // otherwise.
        generalManager = GameObject.FindWithTag("GeneralManager").GetComponent<GeneralManager>();
        adGameObject = GameObject.FindWithTag("AdGameObject");
    }
    
    public void TrayAgain()
    {
        generalManager.tryAgain();
    }
    
    public void MainMenu()
    {
        adGameObject.GetComponent<AdScript>().QuitarAnuncio();
        SceneManager.LoadScene("MenuScene");
    }
}
