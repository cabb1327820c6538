/*
 * Declares the service contracts that Program binds to implementations for each request: ILogin to
 * LoginService, ILegalModelFactory to LegalModelFactory, IPCRWebBinding to PCRWebBinding, IState
 * to StateService, IIndustry to IndustryService and IGSTAPIINtegration to
 * GSTAPIIntegrationService. Most members return a string, which the implementations here build
 * with Answer. The paged searches return that string together with an int, and the legal
 * drop-downs return entity lists directly.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using APModels.DatabaseModels;
using APModels.GSTAPIModels;

namespace APBusinessCore.Login
{
    public interface ILogin
    {
        Task<string> AddeUser(string FullName, string Mobile, string Email, string Password, string ReferralCode, int Gender, int StateId, int CityId, int Profession);
        Task<string> VerifyOtp(long Id, int OTP, int Type);
        Task<string> ResendOtp(long Id, int Type);
        string Login(string EmailID, string Password);
        string ResetPassword(string Email);
        bool CheckResetLinkAvailabitity(Guid Id);
        string SetPassword(string Password, Guid Id);
        string SendOTP(string MobileNo, int Type);
        Task<string> VerifyOtpChangePass(long Id, int OTP, int Type);
        string SetPasswordforMobile(string Password, long Id);
        string ReChangePassword(string OldPassword, string NewPassword, long Id);
        string profileuser(string FirstName, string LastName, string Email, string MobileNumber);
        Task<string> GetDataById(long Id);
        string GetUserById(long Id);
        string UserDetailById(long Id);
        Task<string> GeteditDataById(long Id);
        Task<string> Update(UserProfile UserProfile, long Id);
        Task<string> UserBankDetailById(long Id);
        Task<string> UserProfessionalDetailById(long Id);
        Task<string> AddUpdateProfesstion(UserProfessionalDetail UserProfessionalDetail, long Id);
        string UserIndustryBinding(long RegistrationID, int StateId, int CityId, string CategoryId, string IndustryId, int ProfileType);
        Task<(string, int)> GetClientGSTINsData(string SearchText, int PageNumber, int PageSize, string OrderBy, string OrderDir, long RegistrationID);
        /// <summary>
        /// HangfireBackgroundJobs.UploadBlogFiles calls this with the stored path of the first
        /// uploaded file.
        /// </summary>
        string UpdateUserImage(long RegistrationID, string ImagePath);
    }
}

namespace APBusinessCore.Legal
{
    public interface ILegalModelFactory
    {
        Task<(string, int)> GetCaseLawDataForFrontend(string SearchText, int PageNumber, int PageSize, string OrderBy, string OrderDir);
        Task<string> GetDetailByUrl(string Url, long RegistrationID);
        /// <summary>
        /// In LegalModelFactory this looks the case law up by key. GetDetailByUrl, by contrast,
        /// also reports whether the given user has bookmarked it.
        /// </summary>
        string CaseLawDetailById(long Id);
        Task<(string, int)> GetNotificationForFrontend(string SearchText, int PageNumber, int PageSize, string OrderBy, string OrderDir, int CategoryId);
        Task<string> GetNotificationDetailByUrl(string Url);
        Task<(string, int)> GetNewsFeedsForFrontend(string SearchText, int PageNumber, int PageSize, string OrderBy, string OrderDir);
        Task<string> GetNewsFeedsByUrl(string Url);
        /// <summary>
        /// In LegalModelFactory these three return every judge, party or counsel whose CourtId
        /// equals Id. The list variants below keep only IsActive rows.
        /// </summary>
        Task<List<Judge>> JudgeDropDown(long Id);
        Task<List<Party>> PartyDropDown(long Id);
        Task<List<Counsel>> CounselNameDropDown(long Id);
        /// <summary>
        /// StateDropDown and CourtNameDropDown return all rows, while StatelistDropDown and
        /// CourtNamelistDropDown return only active ones.
        /// </summary>
        Task<List<States>> StateDropDown();
        Task<List<Court>> CourtNameDropDown();
        Task<List<Judge>> JudgelistDropDown(long Id);
        Task<List<Party>> PartylistDropDown(long Id);
        Task<List<Counsel>> CounselNamelistDropDown(long Id);
        Task<List<States>> StatelistDropDown();
        Task<List<Court>> CourtNamelistDropDown();
    }
}

namespace APBusinessCore.Website
{
    public interface IPCRWebBinding
    {
        Task<string> contactdata(Contactus Contactus);
        /// <summary>
        /// FilePaths replaces any stored value. HangfireBackgroundJobs passes all uploaded paths
        /// joined with commas.
        /// </summary>
        string UpdateContactusFiles(long Id, string FilePaths);
        /// <summary>
        /// Fails without adding a row when this user already has a bookmark on ReportId.
        /// </summary>
        Task<string> SaveBookmark(long ReportId, long RegistrationID);
        Task<(string, int)> GetcaseData(string SearchText, int PageNumber, int PageSize, string OrderBy, string OrderDir);
        Task<string> GetMyBookmarkData(long RegistrationID);
    }
}

namespace APBusinessCore.State
{
    public interface IState
    {
        string ListOfState();
        /// <summary>
        /// All of these except ListOfStateWithCity run synchronously against the database.
        /// </summary>
        string ListOfCityByState(int StateId);
        string ListOfCity();
        Task<string> ListOfStateWithCity();
    }
}

namespace APBusinessCore.Industry
{
    public interface IIndustry
    {
        Task<string> IndustriesList();
        Task<string> IndsutryWithSubIndustrylist();
        Task<string> CategoriesList();
        Task<string> getCategoriesList();
        Task<string> selectIndustriesByUser(long RegistrationID);
        Task<string> selectCategoryByUser(long RegistrationID);
    }
}

namespace APBusinessCore.GSTAPIIntegration
{
    public interface IGSTAPIINtegration
    {
        /// <summary>
        /// The success answer carries the GSTINs the API did not confirm.
        /// </summary>
        Task<string> AddGSTNumberToUser(GSTFillingTrackerRequest request);
        /// <summary>
        /// GSTNumbers is one comma-separated string, and spaces around each GSTIN are trimmed.
        /// </summary>
        Task<string> DeleteClientById(long RegistrationID, string GSTNumbers);
    }
}
