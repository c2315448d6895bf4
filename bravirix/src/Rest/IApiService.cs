/*
 * Contract for running a deferred request that yields a raw string and returning the result as
 * ApiResponse<TData>, with cache operations keyed by string.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace bravirix.Rest
{
    public interface IApiService
    {
        Task<ApiResponse<TData>> RequestAsync<TData>(
            Func<Task<string>> operation,
            string cacheKey = null,
            bool cacheForceUpdate = false,
            CancellationToken cancellationToken = default);

        void ClearCache(string key);
        void ResetCache();
        bool IsCacheExist(string key);
    }

}
