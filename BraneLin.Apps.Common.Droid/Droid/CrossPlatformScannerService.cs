/*
 * Provides the Android scanner service by returning an already completed task whose tuple holds
 * false and an empty string.
 */
using System;
using System.Threading.Tasks;
using AndroidX.AppCompat.App;
using BraneLin.Apps.Common;
using Microsoft.Maui.Platform;

namespace BraneLin.Apps.Common.Droid
{
    public class CrossPlatformScannerService : ICrossPlatformScannerService 
    {
        public async Task<Tuple<bool, string>> ScanAsync()
        {
            var status = false;
            var results = "";
            
            return await Task.FromResult(new Tuple<bool, string>(status, results));
        }
    }
}
