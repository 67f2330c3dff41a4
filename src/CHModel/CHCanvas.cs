/*
 * At Awake, fires an Animator trigger chosen by device type, adding Tall for the device reported
 * as iPhoneX or Wide for iPad to the trigger name set in the inspector; other devices get no
 * trigger.
 */
using UnityEngine;

namespace CHModel
{
  public class CHCanvas : MonoBehaviour
  {
    #region Private
    private Animator animator;
    #endregion

    #region Unity Inspector
    [SerializeField]
    private string trigger;
    #endregion

    #region Unity
    void Awake()
    {
      this.animator = GetComponent<Animator>();
      if (!animator)
      {
        return;
      }

      CHDevice device = CHDevice.iPhone;
      if (device == CHDevice.iPhoneX)
      {
        // Example: a trigger name of Menu fires MenuTall.
        animator.SetTrigger(trigger + "Tall");
      }
      else if (device == CHDevice.iPad)
      {
        animator.SetTrigger(trigger + "Wide");
      }
    }
    #endregion
  }
}
