using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The waiting panel shown over a scene while a request runs.
/// </summary>
public class ModalWaitting : MonoBehaviour {

    public GameObject pWaitting;
    public Text tMessage;

    /// <summary>
    /// The scene's one ModalWaitting.
    /// </summary>
    public static ModalWaitting Instance()
    {
        return FindObjectOfType<ModalWaitting>();
    }

    public void Show(string message)
    {
        tMessage.text = message;
        pWaitting.SetActive(true);
    }

    public void ClosePanel()
    {
        pWaitting.SetActive(false);
    }
}
