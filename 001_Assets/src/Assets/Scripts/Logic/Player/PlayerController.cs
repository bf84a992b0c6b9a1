/*
 * Holds only an empty constructor and an empty state-change handler.
 */
using UnityEngine;

namespace AssemblyCSharp
{
  public class PlayerController
  {
    public PlayerController()
    {
    }

    public void OnAbleBehaveStateChange()
    {
    }
  }
}
