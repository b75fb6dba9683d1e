/*
 * Runs the main menu: on load it hides the level buttons, unlocks as many as the saved highest
 * level index, and sends button clicks to scenes, to quitting or to a full progress reset.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Menu : MonoBehaviour
{
    GameObject levels;

    void Start()
    {
        levels = GameObject.Find("Levels");

        for (int i = 0; i < levels.transform.childCount; i++)
            levels.transform.GetChild(i).gameObject.SetActive(false);

        // If "whichLevel" is 3, the first three buttons become interactable.
        for (int i = 0; i < PlayerPrefs.GetInt("whichLevel"); i++)
            levels.transform.GetChild(i).GetComponent<Button>().interactable = true;

    }

    public void whichOne(int index)
    {
        // 1 starts the first level, 2 shows the level buttons and 3 quits.
        if(index == 1){
            SceneManager.LoadScene("Level 01");
        }
        else if(index == 2){
            for (int i = 0; i < levels.transform.childCount; i++)
                levels.transform.GetChild(i).gameObject.SetActive(true);
        }
        else if(index == 3)
            Application.Quit();
    }

    public void btnLevels(int levelIndex){ SceneManager.LoadScene(levelIndex); }

    public void btnBackToMenu(){ SceneManager.LoadScene("Menu Scene");}

    public void btnReset(){
        // Deletes every saved key, including the highest level reached.
        PlayerPrefs.DeleteAll();
        Application.Quit();
    }
}
