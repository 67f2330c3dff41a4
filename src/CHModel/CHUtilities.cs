/*
 * Declares a native device query linked into the app binary and a separate System.Random generator
 * for each thread.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace CHModel
{
  public class CHUtilities
  {
    /// <summary>
    /// The __Internal name binds to a function linked statically into the player, as on iOS builds.
    /// </summary>
    [DllImport("__Internal")]
    public static extern int GetDevice();

    #region Thread Safe random generator
    [ThreadStatic]
    private static Random RandomInstance;

    public static Random ThreadSafeRandom
    {
      get
      {
        // Each thread builds its own generator on first use; mixing the thread ID into the
        // tick-count seed gives threads that start at the same tick different sequences.
        return RandomInstance ?? (RandomInstance = new Random(Environment.TickCount * 31 + Thread.CurrentThread.ManagedThreadId));
      }
    }
    #endregion
  }
}
