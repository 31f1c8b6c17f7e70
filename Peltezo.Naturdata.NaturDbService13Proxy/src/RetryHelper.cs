using System;
using System.Threading;
using Peltezo.Naturdata.Domain.ApiContracts;

namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    public static class RetryHelper
    {
        /// <summary>
        /// Calls the service up to <paramref name="tries"/> times while it fails or throws, waiting
        /// <paramref name="delay"/> milliseconds and running <paramref name="onRetry"/> before each new try.
        /// </summary>
        public static ServiceResult<T> Do<T>(Func<ServiceResult<T>> action, Action onRetry, int tries = 5, int delay = 120)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    var result = action();
                    if (result.Success || attempt >= tries)
                        return result;
                }
                catch (Exception) when (attempt < tries)
                {
                }
                Thread.Sleep(delay);
                if (onRetry != null) onRetry();
            }
        }
    }
}
