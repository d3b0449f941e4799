// Stand-in for Xamarin.Essentials Preferences, called members only. Values are kept in memory
// for the run. Get gives the default when the key is absent or holds a value of another type;
// setting a null string removes the key.
using System;
using System.Collections.Concurrent;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly ConcurrentDictionary<string, object> values = new ConcurrentDictionary<string, object>();

        public static string Get(string key, string defaultValue)
        {
            return values.TryGetValue(key, out object value) && value is string text ? text : defaultValue;
        }

        public static bool Get(string key, bool defaultValue)
        {
            return values.TryGetValue(key, out object value) && value is bool flag ? flag : defaultValue;
        }

        public static void Set(string key, string value)
        {
            if (value == null)
                values.TryRemove(key, out _);
            else
                values[key] = value;
        }

        public static void Set(string key, bool value)
        {
            values[key] = value;
        }

        public static void Remove(string key)
        {
            values.TryRemove(key, out _);
        }

        public static void Clear()
        {
            values.Clear();
        }
    }
}
