/*
 * Holds the Entity Framework entities and the profile form, centred on the Registration user row.
 * The other user data links to it through RegistrationID. JsonIgnore keeps credential and OTP
 * fields out of the JSON that Answer builds from these rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace APModels.DatabaseModels
{
    /// <summary>
    /// One row per account. AddeUser refuses a new account whose email or mobile number already
    /// exists.
    /// </summary>
    public class Registration
    {
        public long RegistrationID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string MobileNumber { get; set; }
        /// <summary>
        /// Holds the PasswordHasher hash, never the plain password.
        /// </summary>
        [JsonIgnore]
        public string Password { get; set; }
        public int RegistrationType { get; set; }
        public string userImage { get; set; }
        public string ReferralCode { get; set; }
        public int Gender { get; set; }
        public int StateId { get; set; }
        public int CityId { get; set; }
        public int Profession { get; set; }
        public int ProfileType { get; set; }
        public string Address { get; set; }
        public string Pincode { get; set; }
        /// <summary>
        /// 0 means no code is outstanding. Any other value is the six-digit code last sent.
        /// </summary>
        [JsonIgnore]
        public int OTP { get; set; }
        /// <summary>
        /// Counts wrong entries of the current code. A new code resets it to zero.
        /// </summary>
        [JsonIgnore]
        public int OtpAttempts { get; set; }
        /// <summary>
        /// Null when no reset link is open. SetPassword clears it after use.
        /// </summary>
        [JsonIgnore]
        public Guid? ResetGuid { get; set; }
        /// <summary>
        /// Set to true by VerifyOtp.
        /// </summary>
        public bool IsMobileVerified { get; set; }
        /// <summary>
        /// Set by VerifyOtpChangePass, and cleared by SendOTP and by SetPasswordforMobile.
        /// </summary>
        public bool IsPasswordOtpApproved { get; set; }
    }

    /// <summary>The user row as the profile pages show it.</summary>
    public class UserProfiles : Registration
    {
    }

    /// <summary>The profile form of FncEdit.</summary>
    public class UserProfile
    {
        /// <summary>
        /// Filled in by Update from the stored row before the form is sent back.
        /// </summary>
        public long RegistrationID { get; set; }
        /// <summary>
        /// Written to Registration.FirstName.
        /// </summary>
        public string FullName { get; set; }
        public string MobileNumber { get; set; }
        public string Email { get; set; }
        public int Gender { get; set; }
        public string Address { get; set; }
        public int StateId { get; set; }
        public int CityId { get; set; }
        public string Pincode { get; set; }
    }

    public class UserBankDetail
    {
        public long ID { get; set; }
        /// <summary>
        /// Links the row to its user. UserBankDetailById reads the first such row.
        /// </summary>
        public long RegistrationID { get; set; }
        public string BankName { get; set; }
        public string AccountNumber { get; set; }
        public string IFSCCode { get; set; }
    }

    public class UserProfessionalDetail
    {
        public long ID { get; set; }
        /// <summary>
        /// AddUpdateProfesstion keeps one row per user by reusing the row it finds.
        /// </summary>
        public long RegistrationID { get; set; }
        public int ProfessionId { get; set; }
        public string CompanyName { get; set; }
        public string CompanySector { get; set; }
        public string CompanyAddress { get; set; }
        public int StateId { get; set; }
        public int CityId { get; set; }
        public int Pincode { get; set; }
    }

    public class States
    {
        /// <summary>
        /// Entity Framework finds keys by the names Id or StatesId. StateId matches neither, so the
        /// key is set here.
        /// </summary>
        [Key]
        public long StateId { get; set; }
        public string StateName { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Holds the cities whose StateId points to this state.
        /// </summary>
        public List<City> Cities { get; set; }
    }

    public class City
    {
        public long CityId { get; set; }
        public string CityName { get; set; }
        public long StateId { get; set; }
    }

    public class Industry
    {
        public long IndustryId { get; set; }
        public string IndustryName { get; set; }
        /// <summary>
        /// Null for a top-level industry. SubIndustries holds the children that point back here.
        /// </summary>
        public long? ParentId { get; set; }
        public List<Industry> SubIndustries { get; set; }
    }

    public class LegalCategory
    {
        /// <summary>
        /// The key name matches neither Id nor LegalCategoryId, so it is set here too.
        /// </summary>
        [Key]
        public long CategoryId { get; set; }
        public string CategoryName { get; set; }
    }

    /// <summary>A category as MyPreferences lists it.</summary>
    public class Category : LegalCategory
    {
    }

    public class UserIndustryMapping
    {
        public long ID { get; set; }
        /// <summary>
        /// UserIndustryBinding deletes and re-adds all of a user's rows in one save, so IDs change
        /// on every update.
        /// </summary>
        public long RegistrationID { get; set; }
        public long IndustryId { get; set; }
    }

    public class UserCategoryMapping
    {
        public long ID { get; set; }
        public long RegistrationID { get; set; }
        public long CategoryId { get; set; }
    }

    public class Contactus
    {
        public long ID { get; set; }
        public string Name { get; set; }
        public string CompanyName { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string Subject { get; set; }
        public string Message { get; set; }
        public string QueryType { get; set; }
        public string FilePaths { get; set; }
    }

    public class Notification
    {
        public long ID { get; set; }
        public long CategoryId { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public string Description { get; set; }
        public DateTime CreatedDate { get; set; }
    }

    public class NewsFeeds
    {
        public long ID { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public string Description { get; set; }
        public DateTime CreatedDate { get; set; }
    }

    public class Bookmark
    {
        public long ID { get; set; }
        public long RegistrationID { get; set; }
        /// <summary>
        /// Links a user to a saved case law.
        /// </summary>
        public long CaseId { get; set; }
    }

    public class Court
    {
        public long CourtId { get; set; }
        public string CourtName { get; set; }
        public bool IsActive { get; set; }
    }

    public class Judge
    {
        public long JudgeID { get; set; }
        public string JudgeName { get; set; }
        /// <summary>
        /// Judge, Party and Counsel each point to their court through CourtId.
        /// </summary>
        public long CourtId { get; set; }
        public bool IsActive { get; set; }
    }

    public class Party
    {
        public long PartyID { get; set; }
        public string PartyName { get; set; }
        public long CourtId { get; set; }
        public bool IsActive { get; set; }
    }

    public class Counsel
    {
        public long CounselID { get; set; }
        public string CounselName { get; set; }
        public long CourtId { get; set; }
        public bool IsActive { get; set; }
    }
}
