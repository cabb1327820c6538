/*
 * Shared helpers that create clients without auto-redirect, post forms and unwrap the
 * ResponseModel, and read a registration's OTP from the database. They also run the full sign-up
 * plus OTP verification that most account and profile tests start from; the client SignUp returns
 * keeps the cookie from that verification.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Testing;
using Newtonsoft.Json.Linq;

namespace TelleLia.Tests
{
    /// <summary>Signs users up and in through the site's own pages.</summary>
    public static class Accounts
    {
        /// <summary>
        /// Turns off automatic redirects, so callers can assert on 302 answers and read RedirectUrl
        /// values themselves.
        /// </summary>
        public static HttpClient NewClient(SiteFactory factory) =>
            factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

        /// <summary>
        /// Returns the ResponseModel member of the JSON answer, or null if it is missing. A body
        /// that isn't JSON makes JObject.Parse throw.
        /// </summary>
        public static async Task<JToken> Post(HttpClient client, string url, Dictionary<string, string> form)
        {
            var json = JObject.Parse(await (await client.PostAsync(url, new FormUrlEncodedContent(form))).Content.ReadAsStringAsync());
            return json["ResponseModel"];
        }

        /// <summary>
        /// Reads the stored OTP through the factory's Seed callback, which assigns it to the
        /// captured local. For an unknown id, Find returns null and the property read throws.
        /// </summary>
        public static int Otp(SiteFactory factory, long id)
        {
            int otp = 0;
            factory.Seed(context => otp = context.Registration.Find(id).OTP);
            return otp;
        }

        /// <summary>Signs a new user up and verifies the mobile OTP; the client then holds the sign-in cookie.</summary>
        public static async Task<(HttpClient client, long id)> SignUp(SiteFactory factory, string email, string mobile, string password = "Secret#1")
        {
            var client = NewClient(factory);
            // Other tests sign in with the default password Secret#1, so changing that default
            // breaks them.
            var answer = await Post(client, "/Admin/savefnc", new Dictionary<string, string>
            {
                ["FullName"] = "Meera Shah", ["Mobile"] = mobile, ["Email"] = email, ["Password"] = password,
                ["ReferralCode"] = "", ["Gender"] = "2", ["StateId"] = "27", ["CityId"] = "1", ["Profession"] = "1"
            });
            // The id is parsed from the redirect as in the sign-up test. The same client then
            // verifies with the stored OTP, so the sign-in cookie lands in its cookie store.
            long id = long.Parse(((string)answer["RedirectUrl"]).Split('=').Last());
            await Post(client, "/Admin/FncVerifyOtp", new Dictionary<string, string> { ["Id"] = id.ToString(), ["OTP"] = Otp(factory, id).ToString(), ["Type"] = "2" });
            return (client, id);
        }
    }
}
