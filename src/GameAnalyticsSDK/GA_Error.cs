/*
 * Forwards error events, each with a severity and a message, straight to GA_Wrapper.AddErrorEvent.
 */
using System;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GA_Error
    {
        public enum GAErrorSeverity
        {
            /// <summary>
            /// Numbering starts at 1, so the remaining severities take the values 2 to 5 in order.
            /// </summary>
            GAErrorSeverityDebug = 1,   // debug
            GAErrorSeverityInfo,        // info
            GAErrorSeverityWarning,     // warning
            GAErrorSeverityError,       // error
            GAErrorSeverityCritical     // critical
        };

        public static void NewEvent(GA_Error.GAErrorSeverity severity, String message)
        {
            CreateNewEvent(severity, message);
        }

        private static void CreateNewEvent(GA_Error.GAErrorSeverity severity, String message)
        {
            GA_Wrapper.AddErrorEvent(severity, message);
        }
    }
}
