/*
 * Controls one puzzle level. At Awake it gathers the CHLight children; a tap then toggles every
 * light that matches the tapped one and recounts how many glow. The level is over when all of them
 * glow, which is checked 0.3 seconds after each tap and read by the game controller through
 * IsOver. The remaining methods pass one call on to every light (reset, alpha, input, chip colors)
 * or drive the level's Animator and fade the background color.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace CHController 
{
  using CHModel;

  public class CHLevelController : MonoBehaviour 
  {
    #region Public objects
    public Image Background;
    public Color BackgroundColor;
    #endregion

    #region Private
    private int glowCount;
    private bool gameOver;
    private bool animating;

    private Animator animator;
    /// <summary>
    /// Collected once in Awake; by Unity's default only children active at that moment are
    /// included.
    /// </summary>
    private CHLight[] lights;
    #endregion

    #region Unity

    void Awake()
    {
      this.glowCount = 0;
      this.gameOver  = false;
      this.animating = false;
      // Level animator fired by the main controller when user has completed the level.
      this.animator  = GetComponent<Animator>();
      // User can click on any of these lights.
      this.lights = GetComponentsInChildren<CHLight>();
    }

    void Start() {
    }
    #endregion

    public bool IsOver
    {
      get { return this.gameOver; }
    }
    
    public void ToggleLights(CHLight reference)
    {
      if (CHGameController.GameState != CHGameState.InProgress)
      {
        return;
      }
      // The count is rebuilt from scratch on each tap, and every light adds to it, not only the
      // ones just toggled.
      this.glowCount = 0;
      
      for (int i = 0; i < lights.Length; ++i)
      {
        CHLight light = lights[i];
        if (light.Matches(reference))
        {
          light.Toggle();
        }
        this.glowCount += (
          light.IsGlowing ? 1 : 0
        );
      }
      // Example: if all 9 lights glow after this tap, glowCount is 9 and IsOver turns true 0.3
      // seconds later.
      StartCoroutine(CheckGameState());
    }

    public void UpdateBackground()
    {
      if(!Background)
      {
        return;
      }
      Background.color = BackgroundColor;
    }
    
    public void ScaleDown()
    {
      if (!animator)
      {
        return;
      }
      animator.SetTrigger("ScaleDown");
    }
    
    public void ScaleUp()
    {
      // The background fade starts even when there is no animator.
      StartCoroutine(SwitchBackground());
      if (!animator)
      {
        return;
      }
      animator.SetTrigger("ScaleUp");
    }

    public void Reset()
    {
      this.glowCount = 0;
      // Clearing both values makes IsOver false again before the level is shown next time.
      this.gameOver  = false;
      for(int i = 0; i < lights.Length; ++i)
      {
        CHLight light = lights[i];
        light.Reset();
      }
    }
    public void SetAlpha(float alpha)
    {
      for(int i = 0; i < lights.Length; ++i)
      {
        CHLight light = lights[i];
        light.SetAlpha(alpha);
      }
    }

    public void SetInputEnabled(bool enabled)
    {
      for(int i = 0; i < lights.Length; ++i)
      {
        CHLight light = lights[i];
        light.SetInputEnabled(enabled);
      }
    }

    public void UpdateColors(){
      for(int i = 0; i < lights.Length; ++i)
      {
        CHLight light = lights[i];
        CHChip chip = light as CHChip;
        if(chip)
        {
          chip.UpdateColor();
        }
      }
    }

    #region Private methods

    private IEnumerator CheckGameState()
    {
      yield return new WaitForSeconds(0.3f);
      // Uses the count as it stands after the wait, so a tap made during the wait has already
      // recounted.
      this.gameOver = (glowCount == lights.Length);
    }

    private IEnumerator SwitchBackground()
    {
      if (this.animating)
      {
        yield return null;
      }
      this.animating = true;

      float startTime = Time.time;
      Color source = this.Background.color;
      Color destination = BackgroundColor;
      float interpolant = 0.0f;
      while (this.animating && interpolant < 1.0f)
      {
        float elapsedTime = Time.time - startTime;
        // Elapsed seconds serve directly as the blend factor, so the fade lasts one second; at 0.5
        // seconds the color is halfway to BackgroundColor.
        interpolant = elapsedTime;
        Background.color = Color.Lerp(source, destination, interpolant);
        yield return null;
      }
      this.animating = false;
    }
    #endregion
  }
}
