/*
 * Holds a private type, EditorCoroutine, that pairs a coroutine enumerator with a Done check for
 * whether it has finished; ContinueWith can only be set from inside that type.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace GameAnalyticsSDK
{
    /// <summary>
    /// Provides continuation of coroutines.
    /// </summary>
    public static class GA_ContinuationManager
    {
        private class EditorCoroutine
        {
            public EditorCoroutine(IEnumerator routine, Func<bool> done)
            {
                Routine = routine;
                Done = done;
            }

            public IEnumerator Routine { get; private set; }

            public Func<bool> Done { get; private set; }

            public Action ContinueWith { get; private set; }
        }
    }
}
