/*
 * Fetches the latest MyPay version from the API as a string, using ApiRequest's default API type
 * because none is passed.
 */
using System;
using MyPay.Core.API;

namespace MyPay.Core.ServiceAccessLayer.API
{
    public static class Configuration
    {
        private const string _latestMyPayVersionUrl = "/app/v/1/latestmypayversion";

        public static void GetLatestMyPayVersion(Action<string> callback, Func<Exception, string, bool> errorHandler)
        {
            ApiRequest.GetAsync(_latestMyPayVersionUrl, callback, errorHandler);
        }
    }
}
