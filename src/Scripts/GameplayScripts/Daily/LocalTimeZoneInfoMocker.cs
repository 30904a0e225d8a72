/*
 * Swaps the local time zone that TimeZoneInfo reports for the given one by reflecting into its
 * private static cache and overwriting the cached local zone; Dispose clears that cached data, so
 * the local zone is read again on next use.
 */
using System;
using System.Reflection;

namespace TerraScape.Gameplay
{
    public class LocalTimeZoneInfoMocker : IDisposable
    {
        public LocalTimeZoneInfoMocker(TimeZoneInfo mockTimeZoneInfo)
        {
            BindingFlags bindingAttr = BindingFlags.Static | BindingFlags.NonPublic;
            FieldInfo field = typeof(TimeZoneInfo).GetField("s_cachedData", bindingAttr);
            object cachedData = field.GetValue(null);

            BindingFlags bindingAttr1 = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic;
            FieldInfo field1 = cachedData.GetType().GetField("_localTimeZone", bindingAttr1);
            field1.SetValue(cachedData, mockTimeZoneInfo);
        }

        public void Dispose()
        {
            TimeZoneInfo.ClearCachedData();
        }
    }
}
