/*
 * Drives the account pages end to end over HTTP: sign-up with OTP verification, sign-in, password
 * reset by mailed link and by mobile OTP, password change, and which fields the JSON answers leave
 * out. Tests build on the Accounts helpers and read the stored OTP straight from the database
 * through the factory. Sign-in state is judged by whether /Changepassword answers 200 or
 * redirects. One SiteFactory instance serves every test in the class, so each test uses its own
 * email and mobile number and does not clash with earlier sign-ups.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using Xunit;
using static TelleLia.Tests.Accounts;

namespace TelleLia.Tests
{
    public class AccountTests : IClassFixture<SiteFactory>
    {
        private readonly SiteFactory _factory;
        public AccountTests(SiteFactory factory) => _factory = factory;

        /// <summary>
        /// Turns alternating key and value arguments into a form dictionary, so ("A","1","B","2")
        /// gives {A=1, B=2}. Integer division drops an odd trailing argument, and ToDictionary
        /// throws on a repeated key.
        /// </summary>
        private static Dictionary<string, string> Form(params string[] pairs) =>
            Enumerable.Range(0, pairs.Length / 2).ToDictionary(i => pairs[2 * i], i => pairs[2 * i + 1]);

        [Fact]
        public async Task SignUp_SendsAnOtp_ThatSignsTheUserIn()
        {
            // Redirects are turned off on this client, so the unauthenticated /Changepassword
            // request below shows up as a 302 rather than as the page it redirects to.
            var client = NewClient(_factory);
            var answer = await Post(client, "/Admin/savefnc", Form("FullName", "Arjun Rao", "Mobile", "9800000001", "Email", "arjun@example.com",
                "Password", "Secret#1", "ReferralCode", "", "Gender", "1", "StateId", "27", "CityId", "1", "Profession", "1"));
            string next = (string)answer["RedirectUrl"];
            Assert.StartsWith("/Admin/VerifyOtpMobile?Id=", next);
            // The new registration id is the text after the last '=' in the redirect, so
            // /Admin/VerifyOtpMobile?Id=42 gives 42.
            long id = long.Parse(next.Split('=').Last());
            Assert.Equal(HttpStatusCode.Redirect, (await client.GetAsync("/Changepassword")).StatusCode);

            // Reusing the mobile number with a different email must be refused before any OTP
            // step.
            var again = await Post(client, "/Admin/savefnc", Form("FullName", "Arjun", "Mobile", "9800000001", "Email", "other@example.com", "Password", "x"));
            Assert.False((bool)again["IsSuccess"]);

            // Posted directly rather than through Post, so the raw response headers stay available
            // for reading the cookie.
            var verify = await client.PostAsync("/Admin/FncVerifyOtp", new FormUrlEncodedContent(Form("Id", id.ToString(), "OTP", Otp(_factory, id).ToString(), "Type", "1")));
            // Takes the only Set-Cookie header (Single throws if there are several) and keeps the
            // part before the first ';'. It then splits name from value at the first '=' only, so
            // any '=' inside the protected value survives.
            string cookie = verify.Headers.GetValues("Set-Cookie").Single().Split(';')[0].Split('=', 2)[1];
            // Unprotects the cookie with the site's own ticket format for the default cookie
            // scheme, so the claims the server issued can be read directly.
            var ticket = _factory.Services.GetRequiredService<IOptionsMonitor<CookieAuthenticationOptions>>().Get(CookieAuthenticationDefaults.AuthenticationScheme).TicketDataFormat.Unprotect(cookie);
            Assert.Equal("User", ticket.Principal.FindFirst(ClaimTypes.Role).Value);
            var page = await client.GetAsync("/Changepassword");
            Assert.Equal(HttpStatusCode.OK, page.StatusCode);
            Assert.Contains("arjun@example.com", await page.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task WrongOtp_IsRefused()
        {
            var (client, id) = await SignUp(_factory, "otp@example.com", "9800000002");
            // Resending replaces the OTP, so the OTP is read from the database only after this
            // call.
            await Post(client, "/Admin/FncResendOtp", Form("Id", id.ToString(), "Type", "2"));
            int otp = Otp(_factory, id);
            // Each verify attempt runs on a fresh client without cookies. The guess is the real
            // OTP plus one, wrapped to 100000 when the OTP is 999999, so it stays six digits and
            // always differs from the OTP.
            var answer = await Post(NewClient(_factory), "/Admin/FncVerifyOtp", Form("Id", id.ToString(), "OTP", (otp == 999999 ? 100000 : otp + 1).ToString(), "Type", "2"));
            Assert.False((bool)answer["IsSuccess"]);
            Assert.Equal("The OTP is not valid.", (string)answer["ErrorMessage"]);

            // After five wrong tries the OTP is used up; a new one must be sent.
            for (int wrong = 2; wrong <= 5; wrong++)
            {
                // Four more wrong guesses follow the first (wrong = 2 to 5). The offset wraps
                // modulo 900000 inside 100000–999999 and never lands on the OTP: OTP 999998 with
                // wrong = 2 gives (899998 + 2) % 900000 + 100000 = 100000.
                await Post(NewClient(_factory), "/Admin/FncVerifyOtp", Form("Id", id.ToString(), "OTP", ((otp - 100000 + wrong) % 900000 + 100000).ToString(), "Type", "2"));
            }
            // Even the correct OTP is refused at this point.
            Assert.False((bool)(await Post(NewClient(_factory), "/Admin/FncVerifyOtp", Form("Id", id.ToString(), "OTP", otp.ToString(), "Type", "2")))["IsSuccess"]);
        }

        [Fact]
        public async Task SignIn_NeedsTheRightPassword()
        {
            await SignUp(_factory, "signin@example.com", "9800000003");
            var client = NewClient(_factory);
            var wrong = await Post(client, "/Admin/FncUserLogin", Form("EmailID", "signin@example.com", "Password", "Wrong#1"));
            Assert.False((bool)wrong["IsSuccess"]);
            // A failed sign-in must leave the client without an auth cookie, so the protected page
            // still redirects.
            Assert.Equal(HttpStatusCode.Redirect, (await client.GetAsync("/Changepassword")).StatusCode);

            var right = await Post(client, "/Admin/FncUserLogin", Form("EmailID", "signin@example.com", "Password", "Secret#1"));
            Assert.True((bool)right["IsSuccess"]);
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/Changepassword")).StatusCode);
        }

        [Fact]
        public async Task MailedResetLink_SetsThePasswordOnce()
        {
            await SignUp(_factory, "reset@example.com", "9800000004");
            var client = NewClient(_factory);
            Assert.True((bool)(await Post(client, "/Admin/ResetPassword", Form("Email", "reset@example.com")))["IsSuccess"]);
            // Reads the only file in the factory's mail folder; Single fails if there are none or
            // several. It then undoes quoted-printable encoding: an '=' before CRLF is removed as
            // a soft line break and '=3D' becomes '=', so the link can be matched in one piece.
            var mail = File.ReadAllText(Directory.GetFiles(Path.Combine(_factory.Folder, "mail")).Single()).Replace("=\r\n", "").Replace("=3D", "=");
            // The reset id is the 36-character hex-and-hyphen value after SetPassword?Id=. If no
            // link matches, the result is an empty string.
            string id = Regex.Match(mail, @"SetPassword\?Id=([0-9a-f-]{36})").Groups[1].Value;

            // While the link is unused, the page renders the set-password form, recognised by its
            // userSetPassword action.
            Assert.Contains("userSetPassword", await client.GetStringAsync($"/Admin/SetPassword?Id={id}"));
            Assert.True((bool)(await Post(client, "/Admin/userSetPassword", Form("Password", "Fresh#2", "ID", id)))["IsSuccess"]);
            // A second use of the same link is refused, and the form is no longer rendered, so the
            // link works once only.
            Assert.False((bool)(await Post(client, "/Admin/userSetPassword", Form("Password", "Other#3", "ID", id)))["IsSuccess"]);
            Assert.DoesNotContain("userSetPassword", await client.GetStringAsync($"/Admin/SetPassword?Id={id}"));
            Assert.True((bool)(await Post(client, "/Admin/FncUserLogin", Form("EmailID", "reset@example.com", "Password", "Fresh#2")))["IsSuccess"]);
        }

        [Fact]
        public async Task MobileReset_SetsThePasswordOnlyAfterTheOtp()
        {
            // The sign-up client is discarded, and the reset runs on a fresh client that was never
            // signed in.
            var (_, id) = await SignUp(_factory, "mobile@example.com", "9800000005");
            var client = NewClient(_factory);
            var sent = await Post(client, "/Admin/SendOTPtoMobile", Form("MobileNo", "9800000005", "Type", "2"));
            Assert.Equal($"/Admin/VerifyOtpForPassword?Id={id}", (string)sent["RedirectUrl"]);

            // Setting the password before the OTP has been verified must fail.
            var early = await Post(client, "/Admin/userSetPasswordforMobile", Form("Password", "Early#1", "ID", id.ToString()));
            Assert.False((bool)early["IsSuccess"]);

            var verified = await Post(client, "/Admin/FncVerifyOtpChangePass", Form("Id", id.ToString(), "OTP", Otp(_factory, id).ToString(), "Type", "2"));
            Assert.Equal($"/Admin/SetPassWordForMobile?Id={id}", (string)verified["RedirectUrl"]);
            Assert.True((bool)(await Post(client, "/Admin/userSetPasswordforMobile", Form("Password", "Mobile#2", "ID", id.ToString())))["IsSuccess"]);
            Assert.True((bool)(await Post(client, "/Admin/FncUserLogin", Form("EmailID", "mobile@example.com", "Password", "Mobile#2")))["IsSuccess"]);
        }

        [Fact]
        public async Task ChangePassword_NeedsTheOldPassword()
        {
            var (client, _) = await SignUp(_factory, "change@example.com", "9800000006");
            // Runs on the client that SignUp left signed in, with only old and new passwords in
            // the form.
            var wrong = await Post(client, "/Admin/FncChangePassword", Form("OldPassword", "Wrong#1", "NewPassword", "New#2"));
            Assert.False((bool)wrong["IsSuccess"]);
            Assert.Equal("The old password is wrong.", (string)wrong["ErrorMessage"]);
            Assert.True((bool)(await Post(client, "/Admin/FncChangePassword", Form("OldPassword", "Secret#1", "NewPassword", "New#2")))["IsSuccess"]);
            // Signing in from a fresh client proves the new password was stored and not just
            // accepted.
            Assert.True((bool)(await Post(NewClient(_factory), "/Admin/FncUserLogin", Form("EmailID", "change@example.com", "Password", "New#2")))["IsSuccess"]);
        }

        [Fact]
        public async Task Answers_HoldNoPasswordHashOtpOrResetGuid()
        {
            var (_, id) = await SignUp(_factory, "secret@example.com", "9800000007");
            var signIn = await Post(NewClient(_factory), "/Admin/FncUserLogin", Form("EmailID", "secret@example.com", "Password", "Secret#1"));
            // FncEdit is posted with only the id and no cookie, and its answer still carries the
            // user record checked below.
            var edit = await Post(NewClient(_factory), "/Admin/FncEdit", Form("RegistrationID", id.ToString()));
            foreach (var answer in new[] { signIn, edit })
            {
                // Data holds the user as a JSON string, which has to be parsed a second time.
                var user = JObject.Parse((string)answer["Data"]);
                Assert.Equal(id, (long)user["RegistrationID"]);
                // The JObject indexer returns null only when a property is absent, so these fields
                // must be missing entirely. A property present with a JSON null value would still
                // fail the check.
                Assert.All(new[] { "Password", "OTP", "ResetGuid" }, field => Assert.Null(user[field]));
            }
        }
    }
}
