/*
 * Runs a server call through a caller-given delegate, parses its JSON envelope and keeps
 * successful answers in an in-memory cache under the caller's key. The keys set mirrors what was
 * stored, so ResetCache removes only those entries, and ClearCache removes one key from both the
 * cache and the set. A cached answer is returned without calling the server unless
 * cacheForceUpdate is set.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;

namespace bravirix.Rest
{
    /// <summary>
    /// Runs a server call, parses its envelope with App.JsonSettings and keeps successful answers
    /// by cache key.
    /// </summary>
    public class ApiService : IApiService
    {
        private readonly MemoryCache cache = new MemoryCache(new MemoryCacheOptions());
        private readonly HashSet<string> keys = new HashSet<string>();

        public async Task<ApiResponse<TData>> RequestAsync<TData>(
            Func<Task<string>> operation,
            string cacheKey = null,
            bool cacheForceUpdate = false,
            CancellationToken cancellationToken = default)
        {
            // A value stored under the key with a different TData fails this typed lookup, so the
            // call goes to the server instead.
            if (cacheKey != null && !cacheForceUpdate && cache.TryGetValue(cacheKey, out ApiResponse<TData> cached))
            {
                return cached;
            }

            cancellationToken.ThrowIfCancellationRequested();
            string raw;
            try
            {
                raw = await operation();
            }
            catch (Refit.ApiException ex) when (!string.IsNullOrEmpty(ex.Content))
            {
                raw = ex.Content;
            }

            var response = JsonSerializer.Deserialize<ApiResponse<TData>>(raw, App.JsonSettings);
            // Failed answers are never cached, so the next call with the same key tries the server
            // again.
            if (cacheKey != null && response.IsSuccess)
            {
                cache.Set(cacheKey, response);
                keys.Add(cacheKey);
            }
            return response;
        }

        public void ClearCache(string key)
        {
            cache.Remove(key);
            keys.Remove(key);
        }

        public void ResetCache()
        {
            foreach (var key in keys)
            {
                cache.Remove(key);
            }
            keys.Clear();
        }

        public bool IsCacheExist(string key)
        {
            return cache.TryGetValue(key, out _);
        }
    }
}
