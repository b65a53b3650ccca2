/*
 * Turns a UI button into a scene loader whose target scene name is the text of its child label,
 * read once at start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DebugSceneSelectButton : MonoBehaviour
{
    private string _name;

    private Scene _scene;

    void Start()
    {
        var text = GetComponentInChildren<Text>();
        _name = text.text;

        var button = GetComponent<Button>();
        button.onClick.AddListener(() => OnClick());
    }

    public void OnClick()
    {
        SceneLoaderLogic.LoadScene(_name);
    }
}
