/*
 * Plays a click sound for the Button on the same object when sound is enabled, and exposes the
 * Image's enabled flag as Visible.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CHModel
{
  using CHController;

  public class CHButton : MonoBehaviour
  {
    #region Public
    public AudioSource audioSource;
    #endregion

    #region Private
    private Image image;
    private Button button;
    #endregion

    public bool Visible
    {
      // Relies on Awake having found an Image on this object.
      get { return image.enabled; }
      set { image.enabled = value; }
    }

    #region Unity
    void Awake()
    {
      image = GetComponent<Image>();
      button = GetComponent<Button>();
      if (button)
      {
        button.onClick.AddListener(() => {
          DidClick();
        });
      }
    }
    #endregion

    private void DidClick()
    {
      if (!audioSource 
        || !CHPlayerPreferences.SoundEnabled)
      {
        return;
      }

      // Skips playback when the sound's object is inactive, because Unity does not play an
      // AudioSource on an inactive object.
      if (audioSource.gameObject.activeInHierarchy)
      {
        audioSource.Play();
      }
    }
  }
}
