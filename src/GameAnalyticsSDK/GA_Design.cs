/*
 * Sends named design events to GA_Wrapper, either with or without a numeric value.
 */
using System;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GA_Design
    {
        public static void NewEvent(String eventName, float eventValue)
        {
            CreateNewEvent(eventName, eventValue);
        }

        public static void NewEvent(String eventName)
        {
            CreateNewEvent(eventName);
        }

        /// <summary>
        /// A null eventValue selects the overload without a value, so a value of 0 is still sent as
        /// a value.
        /// </summary>
        private static void CreateNewEvent(String eventName, float? eventValue = null)
        {
            if(eventValue.HasValue)
            {
                GA_Wrapper.AddDesignEvent(eventName, eventValue.Value);
            }
            else
            {
                GA_Wrapper.AddDesignEvent(eventName);
            }
        }
    }
}
