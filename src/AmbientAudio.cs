using UnityEngine;

/// <summary>
/// An ambient sound of the scene. GameManager starts every one at start.
/// </summary>
public class AmbientAudio : MonoBehaviour {

    public string audioItemName;

    public void Play() {
        AudioController.Play(audioItemName, transform);
    }
}
