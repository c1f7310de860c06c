using System;
using System.Globalization;
using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace ZENBENOR.Client.Functions
{
    /// <summary>
    /// Keeps the session token in the browser's local storage, so it outlives a page reload.
    /// </summary>
    public class AuthStateProvider
    {
        private const string TokenKey = "zenbenorSession";
        private const string ExpiryKey = "zenbenorSessionExpiry";
        private readonly IJSRuntime _js;

        public AuthStateProvider(IJSRuntime js) => _js = js;

        /// <summary>
        /// Null when no token is kept or it has expired.
        /// </summary>
        public async Task<string> GetTokenAsync()
        {
            var token = await _js.InvokeAsync<string>("localStorage.getItem", TokenKey);
            var expiry = await _js.InvokeAsync<string>("localStorage.getItem", ExpiryKey);
            if (DateTime.TryParse(expiry, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var until) && until < DateTime.UtcNow) return null;
            return string.IsNullOrEmpty(token) ? null : token;
        }

        /// <summary>
        /// A null token signs out. The default expiry means the token does not expire.
        /// </summary>
        public async Task SetTokenAsync(string token, DateTime expiry = default)
        {
            if (token == null)
            {
                await _js.InvokeVoidAsync("localStorage.removeItem", TokenKey);
                await _js.InvokeVoidAsync("localStorage.removeItem", ExpiryKey);
                return;
            }
            await _js.InvokeVoidAsync("localStorage.setItem", TokenKey, token);
            await _js.InvokeVoidAsync("localStorage.setItem", ExpiryKey, expiry == default ? "" : expiry.ToUniversalTime().ToString("o"));
        }
    }
}
