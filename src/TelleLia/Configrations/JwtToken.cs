/*
 * Two plain settings holders: JwtToken carries a token, refresh token and expiry, while Token
 * carries issuer, audience, key and lifetime in minutes.
 */
using System;

namespace TelleLia.Configrations
{
    public class JwtToken
    {
        public string Token { get; set; }
        public string RefreshToken { get; set; }
        public DateTime Expiry { get; set; }
    }

    public class Token
    {
        public string Issuer { get; set; }
        public string Audience { get; set; }
        public string Key { get; set; }
        public int ExpiryInMins { get; set; }
    }
}
