/*
 * Holds view, binding and API models grouped by namespace. Each one carries data between pages,
 * services and JSON replies and has no logic of its own. Several wrap the database entities, so
 * any JsonIgnore on those entities applies here too.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using APModels.DatabaseModels;
using APModels.EntityManager;
using Microsoft.AspNetCore.Http;

namespace APModels.EntityManager
{
    public class CasesManagement
    {
        public long ID { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public int CourtName { get; set; }
        public int InFavourOf { get; set; }
        public string Summary { get; set; }
        public DateTime CaseDate { get; set; }
        public bool IsActive { get; set; }
    }
}

namespace APModels.UtilityModel
{
    public class TextValueBindingModel
    {
        public string Text { get; set; }
        public long Value { get; set; }
    }

    /// <summary>
    /// Adds a flag to mark which options start out selected in a list.
    /// </summary>
    public class TextValueWithSelectedBindingValue : TextValueBindingModel
    {
        public bool IsSelected { get; set; }
    }

    /// <summary>
    /// Holds one case law for display, whether the current user has bookmarked it, the user's
    /// bookmarked cases, and the user row.
    /// </summary>
    public class caselawfrontendbind
    {
        public CasesManagement CaseLaw { get; set; }
        public bool IsBookmarked { get; set; }
        public List<CasesManagement> Bookmarks { get; set; }
        public Registration Registration { get; set; }
    }
}

namespace APModels.BindingModel
{
    public class UserProfileBindingModel
    {
        /// <summary>
        /// The type is UserProfiles, a Registration subtype, so Password, OTP and ResetGuid stay
        /// out of its JSON.
        /// </summary>
        public UserProfiles UserProfile { get; set; }
        public UserBankDetail UserBankDetail { get; set; }
        public UserProfessionalDetail UserProfessionalDetail { get; set; }
    }

    public class PreferenceBind
    {
        /// <summary>
        /// Holds the data for the preferences page: the user plus every industry, state and
        /// category there is to choose from.
        /// </summary>
        public UserProfiles UserProfile { get; set; }
        public List<Industry> Industry { get; set; }
        public List<States> States { get; set; }
        public List<Category> category { get; set; }
    }
}

namespace APModels.APIModels
{
    /// <summary>
    /// This is what VerifyOtp returns. Name comes from FirstName and EmailId from Email, and no
    /// credential fields are included.
    /// </summary>
    public class RegistrationAPI
    {
        public long RegistrationID { get; set; }
        public string Name { get; set; }
        public string MobileNumber { get; set; }
        public string EmailId { get; set; }
        public int RegistrationType { get; set; }
    }
}

namespace APModels.GSTAPIModels
{
    /// <summary>A client GSTIN of a user, with the taxpayer's details from the GST API.</summary>
    public class SearchResult
    {
        public long ID { get; set; }
        /// <summary>
        /// GetClientGSTINsData lists only the rows with this user's RegistrationID and searches
        /// gstin, lgnm and tradeNam.
        /// </summary>
        public long RegistrationID { get; set; }
        public string gstin { get; set; }
        public string lgnm { get; set; }
        public string tradeNam { get; set; }
        public string sts { get; set; }
        public string rgdt { get; set; }
        public string dty { get; set; }
    }

    public class GSTFillingTrackerRequest
    {
        /// <summary>
        /// Carries a list of GST numbers together with the user they belong to.
        /// </summary>
        public List<string> GSTNumbers { get; set; }
        public long RegistrationId { get; set; }
    }
}

namespace APModels.FileUpload
{
    /// <summary>
    /// Implemented by FileUploadService, which accepts only listed extensions and throws
    /// InvalidOperationException for any other.
    /// </summary>
    public interface IFileUpload
    {
        /// <summary>Stores the file under the web root in the folder BucketName and answers its web path.</summary>
        string UploadFile(IFormFile file, string BucketName);
    }
}
