// Stand-in for Xamarin.Essentials SecureStorage (the NuGet build throws off a phone), called
// members only. Values are kept in memory for the run (nothing is encrypted or written to disk).
// GetAsync gives null for a key that is absent.
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static readonly ConcurrentDictionary<string, string> values = new ConcurrentDictionary<string, string>();

        public static Task<string> GetAsync(string key)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));
            values.TryGetValue(key, out string value);
            return Task.FromResult(value);
        }

        public static Task SetAsync(string key, string value)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            values[key] = value;
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));
            return values.TryRemove(key, out _);
        }

        public static void RemoveAll()
        {
            values.Clear();
        }
    }
}
