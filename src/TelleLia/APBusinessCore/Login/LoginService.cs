/*
 * Manages user accounts kept in the Registration table: sign-up confirmed by an SMS OTP, sign-in
 * against hashed passwords, password resets, profile and professional details, industry and
 * category preferences, and a paged search of a user's client GSTINs. Every public method returns
 * the JSON string built by Answer. The OTP state lives on the user row and is read and changed by
 * SendNewOtp and UserWithOtp. OTP 0 means no code is outstanding, and OtpAttempts counts wrong
 * tries. A reset by mobile must go SendOTP, then VerifyOtpChangePass, then SetPasswordforMobile. A
 * reset by mail must go ResetPassword, then SetPassword.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using APDataLayer;
using APModels;
using APModels.APIModels;
using APModels.DatabaseModels;
using APUtility.Enum;
using APUtility.StaticMessages;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using TelleLia.Services.Mailservice;

namespace APBusinessCore.Login
{
    public class LoginService : ILogin
    {
        /// <summary>
        /// All methods share this one context, so an entity changed by a helper such as UserWithOtp
        /// or SendNewOtp is written by the caller's later SaveChanges and not by the helper.
        /// </summary>
        private readonly DatabaseContext _context;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IEmailutilityService _emailService;
        private readonly Configration _configurations;
        private readonly WebLinkConfiguration _weblinks;
        private readonly PasswordHasher<Registration> _passwordHasher = new PasswordHasher<Registration>();
        /// <summary>
        /// Example: wrong tries one to four leave the code usable. The fifth makes OtpAttempts 5,
        /// which is at least 5, so the OTP is cleared and even the right code then fails until a
        /// new one is sent.
        /// </summary>
        private const int MaxOtpAttempts = 5;

        public LoginService(DatabaseContext context, IHttpClientFactory httpClientFactory, IEmailutilityService emailService,
            IOptions<Configration> configurations, IOptions<WebLinkConfiguration> weblinks)
        {
            _context = context;
            _httpClientFactory = httpClientFactory;
            _emailService = emailService;
            _configurations = configurations.Value;
            _weblinks = weblinks.Value;
        }

        private static string UserNotFound => Messages.DataNotFound.Replace("@Type", "User");

        private bool PasswordMatches(Registration user, string password)
        {
            // A null password fails without calling the hasher. SuccessRehashNeeded also counts as
            // a match, because only Failed is rejected.
            return password != null && _passwordHasher.VerifyHashedPassword(user, user.Password, password) != PasswordVerificationResult.Failed;
        }

        /// <summary>Makes a new 6-digit OTP for the user and sends it by SMS.</summary>
        private async Task SendNewOtp(Registration user)
        {
            // The upper bound of GetInt32 is exclusive, so the code runs from 100000 to 999999. It
            // is always six digits and never 0, which lets 0 stand for no outstanding OTP.
            user.OTP = RandomNumberGenerator.GetInt32(100000, 1000000);
            // The count is reset with every new code, so each code gets its own MaxOtpAttempts
            // tries.
            user.OtpAttempts = 0;
            var text = $"Your TelleLia OTP is {user.OTP}";
            // Both the number and the text are URL-escaped into the query string.
            // EnsureSuccessStatusCode throws on a non-success status, so the caller's SaveChanges
            // is never reached and the new OTP is not stored.
            var url = $"{_configurations.SMSURL}?mobile={Uri.EscapeDataString(user.MobileNumber)}&message={Uri.EscapeDataString(text)}";
            (await _httpClientFactory.CreateClient().GetAsync(url)).EnsureSuccessStatusCode();
        }

        /// <summary>The user, when the stored OTP matches; the OTP is then used up, as it is after MaxOtpAttempts wrong tries.</summary>
        private async Task<Registration> UserWithOtp(long Id, int OTP)
        {
            var user = await _context.Registration.FindAsync(Id);
            // An OTP of 0 means the code was used, locked out, or never sent, so any entered value
            // is refused without counting a try.
            if (user == null || user.OTP == 0)
            {
                return null;
            }
            if (user.OTP != OTP)
            {
                // The wrong try is saved here because callers save nothing when null comes back.
                if (++user.OtpAttempts >= MaxOtpAttempts)
                {
                    user.OTP = 0;
                }
                await _context.SaveChangesAsync();
                return null;
            }
            // The cleared OTP is not saved here. VerifyOtp and VerifyOtpChangePass save it
            // together with their own flag, which is what makes a code work only once.
            user.OTP = 0;
            return user;
        }

        public async Task<string> AddeUser(string FullName, string Mobile, string Email, string Password, string ReferralCode, int Gender, int StateId, int CityId, int Profession)
        {
            // The sign-up is refused if either the email or the mobile number matches any existing
            // row.
            if (await _context.Registration.AnyAsync(r => r.Email == Email || r.MobileNumber == Mobile))
            {
                return Answer.Failure("This email or mobile number is registered already.");
            }
            var user = new Registration
            {
                FirstName = FullName,
                MobileNumber = Mobile,
                Email = Email,
                RegistrationType = (int)Constants.RegistrationType.User,
                ReferralCode = ReferralCode,
                Gender = Gender,
                StateId = StateId,
                CityId = CityId,
                Profession = Profession
            };
            user.Password = _passwordHasher.HashPassword(user, Password);
            // The OTP is sent before the row is added, so a failed SMS leaves no stored user.
            // RegistrationID is known only after SaveChangesAsync, and the redirect URL needs it.
            await SendNewOtp(user);
            _context.Registration.Add(user);
            await _context.SaveChangesAsync();
            return Answer.Redirect($"/Admin/VerifyOtpMobile?Id={user.RegistrationID}", "An OTP is sent to your mobile number.");
        }

        public async Task<string> VerifyOtp(long Id, int OTP, int Type)
        {
            var user = await UserWithOtp(Id, OTP);
            if (user == null)
            {
                return Answer.Failure("The OTP is not valid.");
            }
            // This save also stores the OTP cleared by UserWithOtp.
            user.IsMobileVerified = true;
            await _context.SaveChangesAsync();
            return Answer.Success(new RegistrationAPI { RegistrationID = user.RegistrationID, Name = user.FirstName, MobileNumber = user.MobileNumber, EmailId = user.Email, RegistrationType = user.RegistrationType }, "Mobile number verified.");
        }

        public async Task<string> ResendOtp(long Id, int Type)
        {
            var user = await _context.Registration.FindAsync(Id);
            if (user == null)
            {
                return Answer.Failure(UserNotFound);
            }
            // The attempt count is reset as well, so a user locked out of the old code can verify
            // with the new one.
            await SendNewOtp(user);
            await _context.SaveChangesAsync();
            return Answer.Success(null, "A new OTP is sent to your mobile number.");
        }

        public string Login(string EmailID, string Password)
        {
            var user = _context.Registration.FirstOrDefault(r => r.Email == EmailID);
            // Answer.Success serializes the whole row, and JsonIgnore keeps Password, OTP,
            // OtpAttempts and ResetGuid out of the reply. An unknown email and a wrong password
            // get the same message.
            return user != null && PasswordMatches(user, Password) ? Answer.Success(user, "Signed in.") : Answer.Failure("The email or password is wrong.");
        }

        public string ResetPassword(string Email)
        {
            var user = _context.Registration.FirstOrDefault(r => r.Email == Email);
            if (user == null)
            {
                return Answer.Failure(UserNotFound);
            }
            // A new Guid replaces any earlier one, so only the most recently mailed link works.
            user.ResetGuid = Guid.NewGuid();
            // The Guid is saved before the mail goes out, so the link is already valid when it
            // arrives.
            _context.SaveChanges();
            var link = $"{_weblinks.SiteUrl}/Admin/SetPassword?Id={user.ResetGuid}";
            _emailService.SendEmail(user.Email, "Set your TelleLia password", $"<p>Set a new password: <a href=\"{link}\">{link}</a></p>");
            return Answer.Success(null, "A link to set your password is mailed to you.");
        }

        /// <summary>
        /// Returns true while a mailed link is still unused, because SetPassword sets ResetGuid
        /// back to null.
        /// </summary>
        public bool CheckResetLinkAvailabitity(Guid Id) => _context.Registration.Any(r => r.ResetGuid == Id);

        public string SetPassword(string Password, Guid Id)
        {
            var user = _context.Registration.FirstOrDefault(r => r.ResetGuid == Id);
            if (user == null)
            {
                return Answer.Failure("This link has been used or is not valid.");
            }
            user.Password = _passwordHasher.HashPassword(user, Password);
            // Clearing the Guid makes the link usable only once. A second use finds no row and
            // fails.
            user.ResetGuid = null;
            _context.SaveChanges();
            return Answer.Success(null, "Your password is set.");
        }

        public string SendOTP(string MobileNo, int Type)
        {
            var user = _context.Registration.FirstOrDefault(r => r.MobileNumber == MobileNo);
            if (user == null)
            {
                return Answer.Failure(UserNotFound);
            }
            SendNewOtp(user).GetAwaiter().GetResult();
            // The flag is cleared before a new code is sent, so an approval from an earlier OTP
            // cannot be used to set a password.
            user.IsPasswordOtpApproved = false;
            _context.SaveChanges();
            return Answer.Redirect($"/Admin/VerifyOtpForPassword?Id={user.RegistrationID}", "An OTP is sent to your mobile number.");
        }

        public async Task<string> VerifyOtpChangePass(long Id, int OTP, int Type)
        {
            var user = await UserWithOtp(Id, OTP);
            if (user == null)
            {
                return Answer.Failure("The OTP is not valid.");
            }
            // SetPasswordforMobile only accepts a new password while this flag is true.
            user.IsPasswordOtpApproved = true;
            await _context.SaveChangesAsync();
            return Answer.Redirect($"/Admin/SetPassWordForMobile?Id={user.RegistrationID}", "OTP verified.");
        }

        public string SetPasswordforMobile(string Password, long Id)
        {
            var user = _context.Registration.Find(Id);
            if (user == null || !user.IsPasswordOtpApproved)
            {
                return Answer.Failure("Verify the OTP sent to your mobile number first.");
            }
            user.Password = _passwordHasher.HashPassword(user, Password);
            // The flag is cleared again, so each verified OTP allows exactly one password change.
            user.IsPasswordOtpApproved = false;
            _context.SaveChanges();
            return Answer.Success(null, "Your password is set.");
        }

        public string ReChangePassword(string OldPassword, string NewPassword, long Id)
        {
            var user = _context.Registration.Find(Id);
            // A missing user and a wrong old password give the same failure.
            if (user == null || !PasswordMatches(user, OldPassword))
            {
                return Answer.Failure("The old password is wrong.");
            }
            user.Password = _passwordHasher.HashPassword(user, NewPassword);
            _context.SaveChanges();
            return Answer.Success(null, "Your password is changed.");
        }

        public string profileuser(string FirstName, string LastName, string Email, string MobileNumber)
        {
            // The user is looked up by Email, so this method cannot change the email. Update can,
            // because it looks the user up by ID.
            var user = _context.Registration.FirstOrDefault(r => r.Email == Email);
            if (user == null)
            {
                return Answer.Failure(UserNotFound);
            }
            user.FirstName = FirstName;
            user.LastName = LastName;
            user.MobileNumber = MobileNumber;
            _context.SaveChanges();
            return Answer.Success(user, Messages.DataUpdated.Replace("@Type", "Profile"));
        }

        /// <summary>The user row, or DataNotFound.</summary>
        private string UserById(long Id)
        {
            var user = _context.Registration.Find(Id);
            return user == null ? Answer.Failure(UserNotFound) : Answer.Success(user);
        }

        /// <summary>
        /// GetDataById, GetUserById, UserDetailById and GeteditDataById all return UserById's
        /// result. The Task forms wrap that synchronous result in a completed task.
        /// </summary>
        public Task<string> GetDataById(long Id) => Task.FromResult(UserById(Id));

        public string GetUserById(long Id) => UserById(Id);

        public string UserDetailById(long Id) => UserById(Id);

        public Task<string> GeteditDataById(long Id) => Task.FromResult(UserById(Id));

        public async Task<string> Update(UserProfile UserProfile, long Id)
        {
            var user = await _context.Registration.FindAsync(Id);
            if (user == null)
            {
                return Answer.Failure(UserNotFound);
            }
            // FullName from the form goes into FirstName. LastName is not touched here.
            user.FirstName = UserProfile.FullName;
            user.MobileNumber = UserProfile.MobileNumber;
            user.Email = UserProfile.Email;
            user.Gender = UserProfile.Gender;
            user.Address = UserProfile.Address;
            user.StateId = UserProfile.StateId;
            user.CityId = UserProfile.CityId;
            user.Pincode = UserProfile.Pincode;
            await _context.SaveChangesAsync();
            // The ID is copied back onto the form object so the returned JSON carries it.
            UserProfile.RegistrationID = user.RegistrationID;
            return Answer.Success(UserProfile, Messages.DataUpdated.Replace("@Type", "Profile"));
        }

        public async Task<string> UserBankDetailById(long Id)
        {
            // Only the first bank row of the user is returned.
            var detail = await _context.UserBankDetail.FirstOrDefaultAsync(d => d.RegistrationID == Id);
            return detail == null ? Answer.Failure(Messages.DataNotFound.Replace("@Type", "Bank detail")) : Answer.Success(detail);
        }

        public async Task<string> UserProfessionalDetailById(long Id)
        {
            var detail = await _context.UserProfessionalDetail.FirstOrDefaultAsync(d => d.RegistrationID == Id);
            return detail == null ? Answer.Failure(Messages.DataNotFound.Replace("@Type", "Professional detail")) : Answer.Success(detail);
        }

        public async Task<string> AddUpdateProfesstion(UserProfessionalDetail UserProfessionalDetail, long Id)
        {
            // This keeps one professional row per user: the first call adds it, and later calls
            // overwrite its fields.
            var detail = await _context.UserProfessionalDetail.FirstOrDefaultAsync(d => d.RegistrationID == Id);
            if (detail == null)
            {
                detail = new UserProfessionalDetail { RegistrationID = Id };
                _context.UserProfessionalDetail.Add(detail);
            }
            detail.ProfessionId = UserProfessionalDetail.ProfessionId;
            detail.CompanyName = UserProfessionalDetail.CompanyName;
            detail.CompanySector = UserProfessionalDetail.CompanySector;
            detail.CompanyAddress = UserProfessionalDetail.CompanyAddress;
            detail.StateId = UserProfessionalDetail.StateId;
            detail.CityId = UserProfessionalDetail.CityId;
            detail.Pincode = UserProfessionalDetail.Pincode;
            await _context.SaveChangesAsync();
            return Answer.Success(detail, Messages.DataUpdated.Replace("@Type", "Professional detail"));
        }

        public string UserIndustryBinding(long RegistrationID, int StateId, int CityId, string CategoryId, string IndustryId, int ProfileType)
        {
            var user = _context.Registration.Find(RegistrationID);
            if (user == null)
            {
                return Answer.Failure(UserNotFound);
            }
            user.StateId = StateId;
            user.CityId = CityId;
            user.ProfileType = ProfileType;
            // The old mappings are removed and the new ones added, and one SaveChanges writes
            // both. A null or empty list therefore clears all mappings of that kind.
            _context.UserIndustryMapping.RemoveRange(_context.UserIndustryMapping.Where(m => m.RegistrationID == RegistrationID));
            _context.UserCategoryMapping.RemoveRange(_context.UserCategoryMapping.Where(m => m.RegistrationID == RegistrationID));
            _context.UserIndustryMapping.AddRange(Ids(IndustryId).Select(id => new UserIndustryMapping { RegistrationID = RegistrationID, IndustryId = id }));
            _context.UserCategoryMapping.AddRange(Ids(CategoryId).Select(id => new UserCategoryMapping { RegistrationID = RegistrationID, CategoryId = id }));
            _context.SaveChanges();
            return Answer.Success(null, Messages.DataUpdated.Replace("@Type", "User data"));
        }

        private static long[] Ids(string commaSeparated)
        {
            // Example: "3, 5,,3" gives [3, 5], because the empty entry is dropped, long.Parse
            // allows the space, and Distinct removes the repeat. A non-numeric entry throws
            // FormatException.
            return (commaSeparated ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).Distinct().ToArray();
        }

        public Task<(string, int)> GetClientGSTINsData(string SearchText, int PageNumber, int PageSize, string OrderBy, string OrderDir, long RegistrationID)
        {
            // With an empty SearchText, every row of the user is listed. Otherwise a row matches
            // when the text appears anywhere in gstin, lgnm or tradeNam.
            string pattern = "%" + SearchText + "%";
            var query = _context.SearchResult.Where(s => s.RegistrationID == RegistrationID
                && (string.IsNullOrEmpty(SearchText) || EF.Functions.Like(s.gstin, pattern) || EF.Functions.Like(s.lgnm, pattern) || EF.Functions.Like(s.tradeNam, pattern)));
            // The count that Page returns is of these filtered rows, not of every row in the
            // table.
            return Answer.Page(query, PageNumber, PageSize, OrderBy, OrderDir);
        }

        public string UpdateUserImage(long RegistrationID, string ImagePath)
        {
            var user = _context.Registration.Find(RegistrationID);
            if (user == null)
            {
                return Answer.Failure(UserNotFound);
            }
            // The path is stored exactly as given, such as the web path that UploadFile returns.
            user.userImage = ImagePath;
            _context.SaveChanges();
            return Answer.Success(null, Messages.DataUpdated.Replace("@Type", "Image"));
        }
    }
}
