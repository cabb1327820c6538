/*
 * Backs the account pages and AJAX endpoints: sign-in, sign-up, OTP checks, password reset and
 * change, profile and professional-detail editing, bookmarks, and a user's client GSTIN list. Most
 * actions call an injected business service that returns a JSON string. That string is
 * deserialized into a ResponseModel, and only when IsSuccess is true is its Data string
 * deserialized again into the view model. JSON actions fill the controller's ResponseModel field
 * and return it wrapped as { ResponseModel }, so clients read result.ResponseModel. FncUserLogin
 * and FncVerifyOtp issue the cookie-authentication ticket that the [Authorize] actions require.
 */
using APBusinessCore;
using APBusinessCore.FileUpload;
using APBusinessCore.GSTAPIIntegration;
using APBusinessCore.Industry;
using APBusinessCore.Login;
using APBusinessCore.State;
using APBusinessCore.Website;
using APDataLayer;
using APModels;
using APModels.APIModels;
using APModels.BindingModel;
using APModels.DatabaseModels;
using APModels.FileUpload;
using APModels.GSTAPIModels;
using APModels.ResponseModel;
using APModels.UtilityModel;
using APUtility.Enum;
using ClosedXML.Excel;
using ExcelDataReader;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using TelleLia.Commonfunction;
using TelleLia.Configrations;
using TelleLia.Services;
using TelleLia.Services.Mailservice;
using APUtility.StaticMessages;
using static APUtility.Enum.Constants;

namespace TelleLia.Controllers
{
    /// <summary>
    /// The base class takes the HTTP context accessor and supplies registrationID. Actions here use
    /// registrationID as the record to read or update when no usable id is passed, and several
    /// update calls always use it.
    /// </summary>
    public class AdminController : BaseController<AdminController>
    {
        private readonly IOptions<Token> _tokenOptions;
        /// <summary>
        /// Account service. Most of its methods used here return a JSON-encoded ResponseModel whose
        /// Data is itself JSON. GetClientGSTINsData instead returns a tuple of a JSON row list and
        /// a total count.
        /// </summary>
        private readonly ILogin _Login;
        /// <summary>
        /// Handed on to the background file upload in FncEdit, together with _hostingEnvironment,
        /// _weblinks and _configurations.
        /// </summary>
        protected readonly IFileUpload _FileUpload;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IEmailutilityService _EmailService;
        protected readonly Configration _configurations;
        private readonly Microsoft.AspNetCore.Hosting.IWebHostEnvironment _hostingEnvironment;
        /// <summary>
        /// Source of the bookmark data shown by Bookmarks.
        /// </summary>
        private readonly IPCRWebBinding _IPCRWebBinding;
        private readonly DatabaseContext _context;
        private readonly IIndustry _industry;
        private readonly IState _state;
        /// <summary>
        /// Adds GST numbers to a registration and deletes them from it; used by the GSTIN upload,
        /// update and delete actions.
        /// </summary>
        private readonly IGSTAPIINtegration _IGSTAPIINtegration;
        /// <summary>
        /// Holds the options .Value captured in the constructor rather than the IOptions wrapper.
        /// </summary>
        private WebLinkConfiguration _weblinks { get; }
        /// <summary>
        /// Result envelope for JSON actions. ASP.NET Core builds a new controller for each request,
        /// so it starts fresh each time. Some actions set single properties on it; others replace
        /// it outright with a deserialized service response. Because the field is named like its
        /// type, ResponseModel.X inside methods means this field. Declarations such as
        /// "ResponseModel _x" still name the type. In new { ResponseModel } it becomes a JSON
        /// property called ResponseModel.
        /// </summary>
        private ResponseModel ResponseModel = new ResponseModel();


        /// <summary>
        /// Only the .Value of each options object is kept, so members read the configuration
        /// objects directly.
        /// </summary>
        public AdminController(ILogin Login, IOptions<Token> tokenOptions, IOptions<Configration> configurations,
            Microsoft.AspNetCore.Hosting.IWebHostEnvironment hostingEnvironment, IFileUpload fileUpload, IPCRWebBinding IPCRWebBinding
            , IEmailutilityService EmailService, IOptions<WebLinkConfiguration> weblinks, IHttpContextAccessor contextAccessor,
            IIndustry industry, IState state, IGSTAPIINtegration IGSTAPIINtegration) : base(contextAccessor)
        {
            _Login = Login;
            _FileUpload = fileUpload;
            _hostingEnvironment = hostingEnvironment;
            _httpContextAccessor = contextAccessor;
            _EmailService = EmailService;
            _weblinks = weblinks.Value;
            _IPCRWebBinding = IPCRWebBinding;

            _configurations = configurations.Value;
            _industry = industry;
            _state = state;
            _IGSTAPIINtegration = IGSTAPIINtegration;
        }

        /// <summary>
        /// The incoming id is exposed to the view as ViewBag.ReturnUrl. FncUserLogin accepts a
        /// ReturnUrl and echoes it back after login.
        /// </summary>
        public IActionResult SignIn(string id)
        {
            ViewBag.ReturnUrl = id;
            return View();
        }

        /// <summary>
        /// Passes the referral code from the query string through to the view. savefnc later
        /// receives it as ReferralCode.
        /// </summary>
        public IActionResult SignUp(string ReferralCode)
        {
            ViewBag.ReferralCode = ReferralCode;
            return View();
        }

        [Authorize]
        [Route("Subscription")]
        public async Task<IActionResult> Subscription(long id)
        {
            Registration data = new Registration();
            // Any id below 1, including the unbound 0, falls back to registrationID. For example,
            // /Subscription loads the base controller's registration, while /Subscription?id=5
            // loads record 5.
            if (id < 1)
            {
                id = registrationID;
            }
            // Each Gender member becomes an EnumToClass pair of its numeric value and its
            // identifier, for use as dropdown options in the view.
            ViewBag.Gender = Enum.GetValues(typeof(Gender)).Cast<Gender>().Select(rt => new EnumToClass
            {
                Value = (int)rt,
                Name = rt.ToString()
            }).ToList();
            // Two-step decoding: the service string becomes a ResponseModel, and its Data string
            // is decoded again below. If the lookup fails, the view still renders with an empty
            // Registration instead of an error.
            ResponseModel _UserModel = JsonConvert.DeserializeObject<ResponseModel>(await _Login.GetDataById(id));
            if (_UserModel.IsSuccess)
            {
                data = JsonConvert.DeserializeObject<Registration>(_UserModel.Data);
            }
            return View(data);
        }

        [Authorize]
        [Route("Tools/{id?}")]
        public async Task<IActionResult> Tools(long id)
        {
            Registration data = new Registration();
            if (id < 1)
            {
                id = registrationID;
            }
            ViewBag.Gender = Enum.GetValues(typeof(Gender)).Cast<Gender>().Select(rt => new EnumToClass
            {
                Value = (int)rt,
                Name = rt.ToString()
            }).ToList();
            ResponseModel _UserModel = JsonConvert.DeserializeObject<ResponseModel>(await _Login.GetDataById(id));
            if (_UserModel.IsSuccess)
            {
                data = JsonConvert.DeserializeObject<Registration>(_UserModel.Data);
            }
            return View(data);
        }

        [Authorize]
        [Route("MyPreferences")]
        public async Task<IActionResult> MyPreferences()
        {
            PreferenceBind data = new PreferenceBind();
            ViewBag.Gender = Enum.GetValues(typeof(Gender)).Cast<Gender>().Select(rt => new EnumToClass
            {
                Value = (int)rt,
                Name = rt.ToString()
            }).ToList();

            // Setting User Profile
            ResponseModel _UserModel = JsonConvert.DeserializeObject<ResponseModel>(await _Login.GetDataById(registrationID));
            if (_UserModel.IsSuccess)
            {
                data.UserProfile = JsonConvert.DeserializeObject<UserProfiles>(_UserModel.Data);
            }

            // Setting Industry List
            ResponseModel _IndustryModel = JsonConvert.DeserializeObject<ResponseModel>(await _industry.IndsutryWithSubIndustrylist());
            if (_IndustryModel.IsSuccess)
            {
                data.Industry = JsonConvert.DeserializeObject<List<Industry>>(_IndustryModel.Data);
            }
            // Setting State List
            ResponseModel _States = JsonConvert.DeserializeObject<ResponseModel>(await _state.ListOfStateWithCity());
            if (_States.IsSuccess)
            {
                data.States = JsonConvert.DeserializeObject<List<States>>(_States.Data);
            }

            // Setting Category Model
            ResponseModel _CategoryModel = JsonConvert.DeserializeObject<ResponseModel>(await _industry.getCategoriesList());
            if (_CategoryModel.IsSuccess)
            {
                data.category = JsonConvert.DeserializeObject<List<Category>>(_CategoryModel.Data);
            }
            return View(data);
        }

        [Authorize]
        [Route("ClientGST")]
        public async Task<IActionResult> ClientGST()
        {
            UserProfiles UserProfile = new UserProfiles();
            // Setting User Profile
            ResponseModel _UserModel = JsonConvert.DeserializeObject<ResponseModel>(await _Login.GetDataById(registrationID));
            if (_UserModel.IsSuccess)
            {
                UserProfile = JsonConvert.DeserializeObject<UserProfiles>(_UserModel.Data);
            }
            return View(UserProfile);
        }

        [HttpGet]
        public async Task<JsonResult> GetPaginationForClientGSTINs(string SearchText, int PageNumber, int PageSize, string OrderBy, string OrderDir)
        {
            var (JsonData, totalRecord) = await _Login.GetClientGSTINsData(SearchText, PageNumber, PageSize, OrderBy, OrderDir, registrationID);
            var Data = JsonConvert.DeserializeObject<List<SearchResult>>(JsonData);
            var List = TelleLia.Pagination.PaginatedList<APModels.GSTAPIModels.SearchResult>.Create(Data.AsQueryable(), PageNumber, PageSize, totalRecord);
            // IsSuccess is set only when the page holds rows. An empty page leaves it untouched,
            // but Data still carries the serialized empty list.
            if (List.Count > 0)
            {
                ResponseModel.IsSuccess = true;
            }
            ResponseModel.Data = JsonConvert.SerializeObject(List);
            return Json(new { ResponseModel, List.TotalPages, List.PageIndex, List.RecordCount, List.HasNextPage, List.HasPreviousPage });
        }

        [HttpPost]
        public PartialViewResult LoadClientGSTINsPaginatedListData(string Data)
        {
            var list = JsonConvert.DeserializeObject<List<SearchResult>>(Data);
            return PartialView("_ClientGSTINsList", list);
        }

        [Authorize]
        [Route("uploadclientgst")]
        public async Task<IActionResult> UploadClientGST()
        {
            UserProfiles UserProfile = new UserProfiles();
            // Setting User Profile
            ResponseModel _UserModel = JsonConvert.DeserializeObject<ResponseModel>(await _Login.GetDataById(registrationID));
            if (_UserModel.IsSuccess)
            {
                UserProfile = JsonConvert.DeserializeObject<UserProfiles>(_UserModel.Data);
            }
            return View(UserProfile);
        }

        [Authorize]
        [Route("profile")]
        public async Task<IActionResult> profile()
        {
            UserProfileBindingModel data = new UserProfileBindingModel();
            ViewBag.Gender = Enum.GetValues(typeof(Gender)).Cast<Gender>().Select(rt => new EnumToClass
            {
                Value = (int)rt,
                Name = rt.ToString()
            }).ToList();
            // Unlike Gender, profession display names come from EnumToName.GetProfessionTypeName,
            // not from the enum identifier.
            ViewBag.Profession = Enum.GetValues(typeof(ProfessionType)).Cast<ProfessionType>().Select(rt => new EnumToClass
            {
                Value = (int)rt,
                Name = EnumToName.GetProfessionTypeName((int)rt)
            }).ToList();
            // Setting User Profile
            ResponseModel _UserModel = JsonConvert.DeserializeObject<ResponseModel>(await _Login.GetDataById(registrationID));
            if (_UserModel.IsSuccess)
            {
                data.UserProfile = JsonConvert.DeserializeObject<UserProfiles>(_UserModel.Data);
            }

            // Setting User Bank 
            ResponseModel _UserBankModel = JsonConvert.DeserializeObject<ResponseModel>(await _Login.UserBankDetailById(registrationID));
            if (_UserBankModel.IsSuccess)
            {
                data.UserBankDetail = JsonConvert.DeserializeObject<UserBankDetail>(_UserBankModel.Data);
            }

            // Setting User Professional Detail 
            ResponseModel _UserProfessionalDetail = JsonConvert.DeserializeObject<ResponseModel>(await _Login.UserProfessionalDetailById(registrationID));
            if (_UserProfessionalDetail.IsSuccess)
            {
                data.UserProfessionalDetail = JsonConvert.DeserializeObject<UserProfessionalDetail>(_UserProfessionalDetail.Data);
            }

            return View(data);
        }

        [Authorize]
        [Route("FieldsForUserProfile/{id}")]
        public async Task<IActionResult> FieldsForUserProfile(long id)
        {
            UserProfiles userProfile = new UserProfiles();
            if (id < 1)
            {
                id = registrationID;
            }
            ViewBag.Gender = Enum.GetValues(typeof(Gender)).Cast<Gender>().Select(rt => new EnumToClass
            {
                Value = (int)rt,
                Name = rt.ToString()
            }).ToList();
            ViewBag.ProfileType = Enum.GetValues(typeof(ProfileType)).Cast<ProfileType>().Select(rt => new EnumToClass
            {
                Value = (int)rt,
                Name = rt.ToString()
            }).ToList();
            ResponseModel _UserModel = JsonConvert.DeserializeObject<ResponseModel>(_Login.UserDetailById(id));
            if (_UserModel.IsSuccess)
            {
                userProfile = JsonConvert.DeserializeObject<UserProfiles>(_UserModel.Data);
            }
            return View(userProfile);
        }

        public async Task<JsonResult> FncSave(string FirstName, string LastName, string Email, string MobileNumber)
        {
            try
            {
                Registration _RegistrationModel = new Registration()
                {
                    FirstName = FirstName,
                    LastName = LastName,
                    Email = Email,
                    MobileNumber = MobileNumber
                };
                if (string.IsNullOrEmpty(_RegistrationModel.Email))
                {
                    ResponseModel.IsSuccess = false;
                    ResponseModel.ErrorMessage = Messages.PleaseEnterMessage.Replace("@Type", "Name");
                }
                else
                {
                    ResponseModel = JsonConvert.DeserializeObject<ResponseModel>(_Login.profileuser(FirstName, LastName, Email, MobileNumber));
                }
            }
            catch (Exception ex)
            {
                ResponseModel.IsSuccess = false;
                if (ex.InnerException != null)
                {
                    ResponseModel.ErrorMessage = ex.InnerException.Message;
                }
                else
                {
                    ResponseModel.ErrorMessage = ex.Message;
                }
            }
            return Json(new { ResponseModel });
        }

        [Route("Changepassword")]
        [Authorize]
        public IActionResult Changepassword()
        {
            ViewBag.IsSideBarActive = false;
            ViewBag.IsBgActive = false;
            Registration data = new Registration();
            ResponseModel _UserModel = JsonConvert.DeserializeObject<ResponseModel>(_Login.GetUserById(registrationID));
            if (_UserModel.IsSuccess)
            {
                data = JsonConvert.DeserializeObject<Registration>(_UserModel.Data);
            }
            else
            {
                ResponseModel.IsSuccess = false;
                ResponseModel.ErrorMessage = Messages.DataNotFound.Replace("@Type", "User");
            }
            return View(data);
        }

        [HttpPost]
        public JsonResult FncChangePassword(string OldPassword, string NewPassword)
        {
            if (string.IsNullOrEmpty(OldPassword))
            {
                ResponseModel.IsSuccess = false;
                ResponseModel.ErrorMessage = Messages.PleaseEnterMessage.Replace("@Type", "Old Password");
            }
            else if (string.IsNullOrEmpty(NewPassword))
            {
                ResponseModel.IsSuccess = false;
                ResponseModel.ErrorMessage = Messages.PleaseEnterMessage.Replace("@Type", "New Password");
            }
            else
            {
                ResponseModel _ResponseModel = JsonConvert.DeserializeObject<ResponseModel>(_Login.ReChangePassword(OldPassword, NewPassword, registrationID));
                ResponseModel.Data = _ResponseModel.Data;
                ResponseModel.SuccessMessage = _ResponseModel.SuccessMessage;
                ResponseModel.IsSuccess = _ResponseModel.IsSuccess;
                ResponseModel.ErrorMessage = _ResponseModel.ErrorMessage;
                // The redirect to /Home/Index is attached after every service call, whatever
                // IsSuccess says, so the client decides whether to follow it.
                ResponseModel.IsRedirect = true;
                ResponseModel.RedirectUrl = "/Home/Index";
                ResponseModel.Url = "/Home/Index";
            }

            return Json(new { ResponseModel });
        }

        [Route("Bookmarks")]
        [Authorize]
        public async Task<IActionResult> Bookmarks(string id = "MRR")
        {
            ViewBag.Id = id.ToUpper();
            caselawfrontendbind data = new caselawfrontendbind();
            ResponseModel _BookmarkModel = JsonConvert.DeserializeObject<ResponseModel>(await _IPCRWebBinding.GetMyBookmarkData(registrationID));
            // On failure the view is rendered with no model, and only ViewBag.IsSuccess and
            // ViewBag.ErrorMessage describe the problem.
            if (_BookmarkModel.IsSuccess)
            {
                ViewBag.IsSuccess = true;
                data = JsonConvert.DeserializeObject<caselawfrontendbind>(_BookmarkModel.Data);
                ResponseModel _Response = JsonConvert.DeserializeObject<ResponseModel>(_Login.GetUserById(registrationID));
                // If the user lookup fails, data.Registration keeps whatever the bookmark payload
                // held. The error goes only to ResponseModel, which the view does not receive.
                if (_Response.IsSuccess)
                {
                    data.Registration = JsonConvert.DeserializeObject<Registration>(_Response.Data);
                }
                else
                {
                    ResponseModel.IsSuccess = false;
                    ResponseModel.ErrorMessage = Messages.DataNotFound.Replace("@Type", "User");
                }
                return View(data);
            }
            else
            {
                ViewBag.IsSuccess = false;
                ViewBag.ErrorMessage = _BookmarkModel.ErrorMessage;
            }
            return View();
        }
        [Route("Logout")]
        public async Task<IActionResult> Logout()
        {
            await HttpContext.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);
            return RedirectToAction("Index", "Home");
        }
        public IActionResult ResetPassword()
        {
            return View();
        }
        #region Ajax Call Post Methods
        [HttpPost]
        public async Task<JsonResult> savefnc(string FullName, string Mobile, string Email, string Password, string ReferralCode, int Gender, int StateId, int CityId, int Profession)
        {
            try
            {
                Registration _RegistrationModel = new Registration()
                {
                    FirstName = FullName,
                    Email = Email,
                    Password = Password,
                    MobileNumber = Mobile
                };
                if (string.IsNullOrEmpty(_RegistrationModel.Email))
                {
                    ResponseModel.IsSuccess = false;
                    ResponseModel.ErrorMessage = Messages.PleaseEnterMessage.Replace("@Type", "Name");
                }
                else
                {
                    ResponseModel = JsonConvert.DeserializeObject<ResponseModel>(await _Login.AddeUser(FullName, Mobile, Email, Password, ReferralCode, Gender, StateId, CityId, Profession));
                }
            }
            catch (Exception ex)
            {
                ResponseModel.IsSuccess = false;
                if (ex.InnerException != null)
                {
                    ResponseModel.ErrorMessage = ex.InnerException.Message;
                }
                else
                {
                    ResponseModel.ErrorMessage = ex.Message;
                }
            }
            return Json(new { ResponseModel });
        }

        [HttpPost]
        [AllowAnonymous]
        public async Task<JsonResult> FncUserLogin(string EmailID, string Password, string ReturnUrl)
        {
            try
            {
                if (string.IsNullOrEmpty(EmailID))
                {
                    ResponseModel.IsSuccess = false;
                    ResponseModel.ErrorMessage = Messages.PleaseEnterMessage.Replace("@Type", "Email id");
                }
                else if (string.IsNullOrEmpty(Password))
                {
                    ResponseModel.IsSuccess = false;
                    ResponseModel.ErrorMessage = Messages.PleaseEnterMessage.Replace("@Type", "Password");
                }
                else
                { 
                    ResponseModel _ResponseModel = JsonConvert.DeserializeObject<ResponseModel>(_Login.Login(EmailID, Password));

                    if (_ResponseModel.IsSuccess)
                    {
                        // The claims carry the display name, userImage (under the Thumbprint claim
                        // type), email, registration ID (under PrimarySid) and a role name from
                        // GetRegistrationTypeName. Together they make the cookie identity that
                        // later requests use.
                        Registration registration = JsonConvert.DeserializeObject<Registration>(_ResponseModel.Data);
                        // create claims 
                        List<Claim> claims = new List<Claim>()
                        {
                            new Claim(ClaimTypes.Name, registration.FirstName.ToString()),
                            new Claim(ClaimTypes.Thumbprint, Convert.ToString(registration.userImage) != null ? registration.userImage : string.Empty),
                            new Claim(ClaimTypes.Email, registration.Email.ToString()),
                            new Claim(ClaimTypes.PrimarySid, registration.RegistrationID.ToString()),
                            new Claim(ClaimTypes.Role, EnumToName.GetRegistrationTypeName(registration.RegistrationType)),
                        };
                        // create identity
                        ClaimsIdentity identity = new ClaimsIdentity(claims, CookieAuthenticationDefaults.AuthenticationScheme);

                        // create principal
                        ClaimsPrincipal principal = new ClaimsPrincipal(identity);
                        // sign-in

                        await HttpContext.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme, principal);
                        // A missing ReturnUrl becomes "/" only after a successful sign-in. On
                        // failure it is echoed back exactly as posted, possibly null.
                        if (string.IsNullOrEmpty(ReturnUrl))
                        {
                            ReturnUrl = "/";
                        }
                        ResponseModel.IsSuccess = _ResponseModel.IsSuccess;
                        ResponseModel.Data = _ResponseModel.Data;
                        ResponseModel.SuccessMessage = _ResponseModel.SuccessMessage;
                        ResponseModel.ErrorMessage = _ResponseModel.ErrorMessage;
                    }
                    else
                    {
                        // A failed login copies only IsSuccess and ErrorMessage, so Data and
                        // SuccessMessage stay at the field's initial values.
                        ResponseModel.IsSuccess = _ResponseModel.IsSuccess;
                         ResponseModel.ErrorMessage = _ResponseModel.ErrorMessage;
                    }
                }
            }
            catch (Exception ex)
            {
                ResponseModel.IsSuccess = false;
                if (ex.InnerException != null)
                {
                    ResponseModel.ErrorMessage = ex.InnerException.Message;
                }
                else
                {
                    ResponseModel.ErrorMessage = ex.Message;
                }
            }
            return Json(new { ResponseModel, ReturnUrl });
        }

        [HttpPost]
        public async Task<JsonResult> FncDeleteGstNumber(string GSTNumbers)
        {
            ResponseModel _Model = JsonConvert.DeserializeObject<ResponseModel>(await _IGSTAPIINtegration.DeleteClientById(registrationID, GSTNumbers));

            ResponseModel.IsSuccess = _Model.IsSuccess;
            ResponseModel.Data = _Model.Data;
            ResponseModel.ErrorMessage = _Model.ErrorMessage;
            ResponseModel.SuccessMessage = _Model.SuccessMessage;
            return Json(new { ResponseModel });
        }

        [HttpPost]
        public JsonResult ResetPassword(string Email)
        {
            if (string.IsNullOrEmpty(Email))
            {
                ResponseModel.IsSuccess = false;
                ResponseModel.ErrorMessage = Messages.PleaseEnterMessage.Replace("@Type", "Email");
            }
            else
            {
                ResponseModel _ResponseModel = JsonConvert.DeserializeObject<ResponseModel>(_Login.ResetPassword(Email));
                ResponseModel.Data = _ResponseModel.Data;
                ResponseModel.SuccessMessage = _ResponseModel.SuccessMessage;
                ResponseModel.IsSuccess = _ResponseModel.IsSuccess;
                ResponseModel.ErrorMessage = _ResponseModel.ErrorMessage;
            }
            return Json(new { ResponseModel });
        }

        [HttpPost]
        public JsonResult SendOTPtoMobile(string MobileNo, int Type)
        {
            if (string.IsNullOrEmpty(MobileNo))
            {
                ResponseModel.IsSuccess = false;
                ResponseModel.ErrorMessage = Messages.PleaseEnterMessage.Replace("@Type", "Mobile Number");
            }
            else
            {
                ResponseModel _ResponseModel = JsonConvert.DeserializeObject<ResponseModel>(_Login.SendOTP(MobileNo, Type));
                ResponseModel.Data = _ResponseModel.Data;
                ResponseModel.SuccessMessage = _ResponseModel.SuccessMessage;
                ResponseModel.IsSuccess = _ResponseModel.IsSuccess;
                ResponseModel.ErrorMessage = _ResponseModel.ErrorMessage;
                ResponseModel.IsRedirect = _ResponseModel.IsRedirect;
                ResponseModel.RedirectUrl = _ResponseModel.RedirectUrl;
                ResponseModel.Url = _ResponseModel.Url;
            }
            return Json(new { ResponseModel });
        }

        public IActionResult SetPassword(string Id)
        {
            // Id must be a GUID string. Guid.Parse throws ArgumentNullException for null and
            // FormatException for other text, and nothing in this action catches either.
            ViewBag.IsAvailableForSetPassword = _Login.CheckResetLinkAvailabitity(Guid.Parse(Id));
            // The raw Id is kept for the view so it can post it back to userSetPassword.
            ViewBag.ID = Id;
            return View();
        }
        public IActionResult SetPassWordForMobile(long Id)
        {
            // Numeric counterpart of SetPassword, paired with userSetPasswordforMobile. No link
            // check is made here.
            ViewBag.ID = Id;
            return View();
        }

        [HttpPost]
        public JsonResult userSetPassword(string Password, string ID)
        {
            try
            {
            if (string.IsNullOrEmpty(Password))
            {
                ResponseModel.IsSuccess = false;
                ResponseModel.ErrorMessage = Messages.PleaseEnterMessage.Replace("@Type", "Password");
            }
            else
            {
                // Guid.Parse sits inside the try here, so a malformed ID ends up in ErrorMessage
                // instead of escaping the action.
                ResponseModel _ResponseModel = JsonConvert.DeserializeObject<ResponseModel>(_Login.SetPassword(Password, Guid.Parse(ID)));
                ResponseModel.Data = _ResponseModel.Data;
                ResponseModel.SuccessMessage = _ResponseModel.SuccessMessage;
                ResponseModel.IsSuccess = _ResponseModel.IsSuccess;
                ResponseModel.ErrorMessage = _ResponseModel.ErrorMessage;
                // The redirect fields are set whatever the service reports, as in
                // FncChangePassword.
                ResponseModel.IsRedirect = true;
                ResponseModel.RedirectUrl = "/Home/index/";
                ResponseModel.Url = "/Home/index/";
            }
            }
            catch (Exception ex)
            {                     
                ResponseModel.IsSuccess = false;
                if (ex.InnerException != null)
                {
                    ResponseModel.ErrorMessage = ex.InnerException.Message;
                }
                else
                {
                    ResponseModel.ErrorMessage = ex.Message;
                }
            }
            return Json(new { ResponseModel });
            
        }

        [HttpPost]
        public JsonResult userSetPasswordforMobile(string Password, long ID)
        {
            try
            {
            if (string.IsNullOrEmpty(Password))
            {
                ResponseModel.IsSuccess = false;
                ResponseModel.ErrorMessage = Messages.PleaseEnterMessage.Replace("@Type", "Password");
            }
            else
            {
                // Same flow as userSetPassword, but the target account is given by its numeric ID
                // instead of a reset-link GUID.
                ResponseModel _ResponseModel = JsonConvert.DeserializeObject<ResponseModel>(_Login.SetPasswordforMobile(Password, ID));
                ResponseModel.Data = _ResponseModel.Data;
                ResponseModel.SuccessMessage = _ResponseModel.SuccessMessage;
                ResponseModel.IsSuccess = _ResponseModel.IsSuccess;
                ResponseModel.ErrorMessage = _ResponseModel.ErrorMessage;
                ResponseModel.IsRedirect = true;
                ResponseModel.RedirectUrl = "/Home/index/";
                ResponseModel.Url = "/Home/index/";
            }
            }
            catch (Exception ex)
            {                     
                ResponseModel.IsSuccess = false;
                if (ex.InnerException != null)
                {
                    ResponseModel.ErrorMessage = ex.InnerException.Message;
                }
                else
                {
                    ResponseModel.ErrorMessage = ex.Message;
                }
            }
            return Json(new { ResponseModel });
            
        }

        [HttpPost]
        public async Task<JsonResult> fncCompleteProfile(IFormCollection formCollection)
        {
            try
            {
                // Convert.ToInt64 receives the field through its string conversion. A missing key
                // gives a null string and so 0, while a non-numeric value throws and is caught
                // below. The update itself uses registrationID, not this form value.
                long RegistrationID = Convert.ToInt64(formCollection["RegistrationID"]);
                int ProfileType = Convert.ToInt32(formCollection["ProfileType"]);
                int StateId = Convert.ToInt32(formCollection["StateId"]);
                    int CityId = Convert.ToInt32(formCollection["CityId"]);
                    // Through StringValues' string conversion, several values posted under one key
                    // arrive joined by commas. For example, two selected categories 3 and 7 reach
                    // UserIndustryBinding as "3,7".
                    string CategoryId = formCollection["CategoryId"];
                    string IndustryId = formCollection["IndustryId"];

                    UserProfiles data = new UserProfiles();                
                ResponseModel _UserModel = JsonConvert.DeserializeObject<ResponseModel>(_Login.UserIndustryBinding(registrationID, StateId, CityId, CategoryId, IndustryId, ProfileType));
                if (_UserModel.IsSuccess)
                {
                    ResponseModel.IsSuccess = true;
                    ResponseModel.SuccessMessage = Messages.DataUpdated.Replace("@Type", "User data");
                }
                else
                {
                    // Any unsuccessful binding is reported with the DataNotFound text, whatever
                    // the service's own error was.
                    ResponseModel.IsSuccess = false;
                    ResponseModel.ErrorMessage = Messages.DataNotFound.Replace("@Type", "User");
                }
            }
            catch (Exception ex)
            {
                ResponseModel.IsSuccess = false;
                if (ex.InnerException != null)
                {
                    ResponseModel.ErrorMessage = ex.InnerException.Message;
                }
                else
                {
                    ResponseModel.ErrorMessage = ex.Message;
                }
            }
            return Json(new { ResponseModel });
        }
        /// <summary>
        /// Loads the existing profile first, then overlays the posted fields on it. The validation
        /// below therefore checks the merged values, and any field not overwritten keeps its stored
        /// value when Update runs.
        /// </summary>
        public async Task<JsonResult> FncEdit(IFormCollection formCollection)
        {
            try
            {
                UserProfile myDetail = new UserProfile();
                long RegistrationID = Convert.ToInt64(formCollection["RegistrationId"]);
                ResponseModel = JsonConvert.DeserializeObject<ResponseModel>(await _Login.GeteditDataById(RegistrationID));
                if (ResponseModel.IsSuccess)
                {
                    myDetail = JsonConvert.DeserializeObject<UserProfile>(ResponseModel.Data);
                    myDetail.RegistrationID = Convert.ToInt64(formCollection["RegistrationID"]);
                    myDetail.FullName = formCollection["FullName"];
                    myDetail.MobileNumber = formCollection["MobileNumber"];
                    myDetail.Email = formCollection["Email"];
                    myDetail.Gender = Convert.ToInt32(formCollection["Gender"]);
                    myDetail.Address = formCollection["Address"];
                    // The form keys here are State and City, not StateId and CityId. A missing key
                    // converts to 0, and text that is not a number throws and is caught below.
                    myDetail.StateId = Convert.ToInt32(formCollection["State"]);
                    myDetail.CityId = Convert.ToInt32(formCollection["City"]);
                    myDetail.Pincode = formCollection["Pincode"];

                    // Folder path passed to UploadBlogFiles as its BucketName for the posted
                    // files.
                    string BucketName = "Banners/files";
                    var Files = formCollection.Files.ToList();
                    #region //Validation
                    if (string.IsNullOrEmpty(myDetail.FullName))
                    {
                        ResponseModel.IsSuccess = false;
                        ResponseModel.ErrorMessage = Messages.PleaseEnterMessage.Replace("@Type", "Name");
                    }
                    else if (myDetail.RegistrationID <= 0)
                    {
                        ResponseModel.IsSuccess = false;
                        ResponseModel.ErrorMessage = Messages.SomethingWentWrong;
                    }
                    else
                    {
                        // Update replaces ResponseModel. Its Data is decoded to get the
                        // RegistrationID that the files are linked to.
                        ResponseModel = JsonConvert.DeserializeObject<ResponseModel>(await _Login.Update(myDetail, registrationID));
                        if (ResponseModel.IsSuccess)
                        {
                            UserProfile _UserProfile = JsonConvert.DeserializeObject<UserProfile>(ResponseModel.Data);
                            // Files are handed on only after a successful update. UploadBlogFiles'
                            // result, if any, is not used, so the JSON returned reflects only the
                            // profile update.
                            if (Files.Count > 0)
                            {
                                HangfireBackgroundJobs hangfireBackgroundJobs = new HangfireBackgroundJobs();
                                hangfireBackgroundJobs.UploadBlogFiles(Files, BucketName, _hostingEnvironment, _weblinks, _configurations, _FileUpload, _UserProfile.RegistrationID, _Login);
                            }
                        }
                    }
                    #endregion //Validation
                }
                else
                {
                    ResponseModel.IsSuccess = false;
                    ResponseModel.ErrorMessage = Messages.DataNotFound.Replace("@Type", "User");
                }
            }
            catch (Exception ex)
            {
                ResponseModel.IsSuccess = false;
                if (ex.InnerException != null)
                {
                    ResponseModel.ErrorMessage = ex.InnerException.Message;
                }
                else
                {
                    ResponseModel.ErrorMessage = ex.Message;
                }
            }
            return Json(new { ResponseModel });
        }
        public async Task<JsonResult> FncProfesstionEdit(IFormCollection formCollection)
        {
            try
            {
                UserProfessionalDetail UserProfessionalDetail = new UserProfessionalDetail();
                UserProfessionalDetail.RegistrationID = Convert.ToInt32(formCollection["RegistrationID"]);
                UserProfessionalDetail.ProfessionId = Convert.ToInt32(formCollection["ProfessionId"]);
                UserProfessionalDetail.CompanyName = formCollection["CompanyName"];
                UserProfessionalDetail.CompanySector = formCollection["CompanySector"];
                UserProfessionalDetail.CompanyAddress = formCollection["CompanyAddress"];
                UserProfessionalDetail.StateId = Convert.ToInt32(formCollection["StateId"]);
                UserProfessionalDetail.CityId = Convert.ToInt32(formCollection["CityId"]);
                // Pincode is parsed as an int, so "0123" is stored as 123, and text containing
                // letters throws a FormatException that the catch reports.
                UserProfessionalDetail.Pincode = Convert.ToInt32(formCollection["Pincode"]);

                #region //Validation
                if (string.IsNullOrEmpty(UserProfessionalDetail.CompanyName))
                {
                    ResponseModel.IsSuccess = false;
                    ResponseModel.ErrorMessage = Messages.PleaseEnterMessage.Replace("@Type", "Company Name");
                }
                else
                {
                    ResponseModel = JsonConvert.DeserializeObject<ResponseModel>(await _Login.AddUpdateProfesstion(UserProfessionalDetail, registrationID));
                }
                #endregion //Validation
            }
            catch (Exception ex)
            {
                ResponseModel.IsSuccess = false;
                if (ex.InnerException != null)
                {
                    ResponseModel.ErrorMessage = ex.InnerException.Message;
                }
                else
                {
                    ResponseModel.ErrorMessage = ex.Message;
                }
            }
            return Json(new { ResponseModel });
        }
        public IActionResult VerifyOtpMobile(long Id)
        {
            Registration data = new Registration();
            ResponseModel _UserModel = JsonConvert.DeserializeObject<ResponseModel>(_Login.GetUserById(Id));
            if (_UserModel.IsSuccess)
            {
                data = JsonConvert.DeserializeObject<Registration>(_UserModel.Data);
            }
            else
            {
                ResponseModel.IsSuccess = false;
                ResponseModel.ErrorMessage = Messages.DataNotFound.Replace("@Type", "User");
            }
            return View(data);
        }
        public IActionResult VerifyOtpForPassword(long Id)
        {
            Registration data = new Registration();
            ResponseModel _UserModel = JsonConvert.DeserializeObject<ResponseModel>(_Login.GetUserById(Id));
            if (_UserModel.IsSuccess)
            {
                data = JsonConvert.DeserializeObject<Registration>(_UserModel.Data);
            }
            else
            {
                ResponseModel.IsSuccess = false;
                ResponseModel.ErrorMessage = Messages.DataNotFound.Replace("@Type", "User");
            }
            return View(data);
        }
        [HttpPost]
        public async Task<JsonResult> FncVerifyOtp(long Id, int OTP, int Type)
        {
            try
            {
                ResponseModel = JsonConvert.DeserializeObject<ResponseModel>(await _Login.VerifyOtp(Id, OTP, Type));
                if (ResponseModel.IsSuccess)
                {
                    RegistrationAPI data = JsonConvert.DeserializeObject<RegistrationAPI>(ResponseModel.Data);
                    // This Registration exists only to carry the name, email and type into the
                    // claims and is not saved. The ID claim is taken from data directly.
                    Registration registration = new Registration();
                    registration.FirstName = data.Name;
                    registration.MobileNumber = data.MobileNumber;
                    registration.Email = data.EmailId;
                    registration.RegistrationType = data.RegistrationType;
                    // create claims 
                    List<Claim> claims = new List<Claim>()
                        {
                            new Claim(ClaimTypes.Name, registration.FirstName.ToString()),
                            new Claim(ClaimTypes.Email, registration.Email.ToString()),
                            new Claim(ClaimTypes.PrimarySid, data.RegistrationID.ToString()),
                            new Claim(ClaimTypes.Thumbprint, "/assets/images/avatar.png"),
                            new Claim(ClaimTypes.Role, EnumToName.GetRegistrationTypeName(registration.RegistrationType)),
                        };
                    // create identity
                    ClaimsIdentity identity = new ClaimsIdentity(claims, CookieAuthenticationDefaults.AuthenticationScheme);

                    // create principal
                    ClaimsPrincipal principal = new ClaimsPrincipal(identity);
                    // sign-in
                    await HttpContext.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme, principal);
                }
            }
            catch (Exception ex)
            {
                ResponseModel.IsSuccess = false;
                // Same inner-exception preference as the other catch blocks, written as one
                // conditional.
                ResponseModel.ErrorMessage = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
            }

            return Json(new { ResponseModel });
        }

        [HttpPost]
        public async Task<JsonResult> FncVerifyOtpChangePass(long Id, int OTP, int Type)
        {
            try
            {
                ResponseModel = JsonConvert.DeserializeObject<ResponseModel>(await _Login.VerifyOtpChangePass(Id, OTP, Type));
            }
            catch (Exception ex)
            {
                ResponseModel.IsSuccess = false;
                ResponseModel.ErrorMessage = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
            }
            return Json(new { ResponseModel });
        }
        [HttpPost]
        public async Task<JsonResult> FncResendOtp(long Id, int Type)
        {
            try
            {
                ResponseModel = JsonConvert.DeserializeObject<ResponseModel>(await _Login.ResendOtp(Id, Type));
            }
            catch (Exception ex)
            {
                ResponseModel.IsSuccess = false;
                ResponseModel.ErrorMessage = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
            }
            return Json(new { ResponseModel });
        }

        [HttpPost]
        public async Task<IActionResult> UploadGSTIN(IFormCollection formCollection)
        {
            try
            {
                // Extract the uploaded file and registration ID
                long RegistrationID = Convert.ToInt64(formCollection["RegistrationID"]);
                var file = formCollection.Files.FirstOrDefault();

                // A missing or zero-byte file gets a plain-text 400 before any parsing.
                if (file == null || file.Length == 0)
                {
                    return BadRequest("Please upload a valid file.");
                }

                // Prepare containers for read GSTINs
                List<string> invalidGstins = new List<string>();
                List<string> duplicateGstinList = new List<string>();
                List<string> gstinList = new List<string>();
                int gstinCount = 0;
                int apiGstinCount = 0;
                string message = "";
                int skippedGstinCount = 0;

                // Read the Excel file and extract GSTIN numbers from the first column
                using (var stream = new MemoryStream())
                {
                    await file.CopyToAsync(stream);

                    // Set EPPlus license context (Must be set before utilizing the library)
                    OfficeOpenXml.ExcelPackage.LicenseContext = OfficeOpenXml.LicenseContext.Commercial;

                    using (var package = new OfficeOpenXml.ExcelPackage(stream))
                    {
                        // Only the first worksheet is read. An empty sheet has a null Dimension,
                        // which throws here and ends in the 500 response below.
                        var worksheet = package.Workbook.Worksheets[0];

                        var rowCount = worksheet.Dimension.Rows; // Get the total number of rows in the Excel sheet

                        // Loop through each row in the Excel file
                        for (int row = 1; row <= rowCount; row++)
                        {
                            // Every row from 1 to the last used row is read, including any header
                            // row. Text is the cell's displayed text, and a blank cell adds an
                            // empty string.
                            string gstinNumber = worksheet.Cells[row, 1].Text; // Assuming GSTIN is in the first column

                            // Values are added without trimming, de-duplication or format checks.
                            // Filtering, if any, is left to AddGSTNumberToUser.
                            gstinList.Add(gstinNumber); // Add GSTIN to the list
                            gstinCount++; // Increment the GSTIN count
                        }
                    }
                }

                // Prepare the GSTFillingTrackerRequest object and send to API
                GSTFillingTrackerRequest request = new GSTFillingTrackerRequest
                {
                    GSTNumbers = gstinList,
                    RegistrationId = registrationID
                };
                string response = await _IGSTAPIINtegration.AddGSTNumberToUser(request);

                // Deserialize the API response into a ResponseModel object
                ResponseModel _Model = JsonConvert.DeserializeObject<ResponseModel>(response);

                if (_Model.IsSuccess)
                {
                    // The service's Data is read as a JSON array of GSTINs it returned (per the
                    // comment below, those it did not accept). With an empty Data, message stays
                    // "" and apiGstinCount stays 0.
                    if (!string.IsNullOrEmpty(_Model.Data))
                    {
                        try
                        {
                            // Deserialize the response data to get the GSTINs the API did not accept
                            List<string> returnedGstinList = JsonConvert.DeserializeObject<List<string>>(_Model.Data);
                            apiGstinCount = returnedGstinList.Count;
                            if (apiGstinCount > 0)
                            {
                                // Calculate message
                                int uploadedCount = gstinCount - apiGstinCount;
                                message = $"We have uploaded {uploadedCount} Out of {gstinCount} GSTIN. Please check the remaining GST and try submitting again";
                            }
                            else
                            {
                                message = $"We have uploaded all {gstinCount} GSTIN you uploaded.";
                            }

                        }
                        catch (JsonException)
                        {
                            message = "An error occurred while processing the invalid GSTINs. Please try again.";
                        }
                    }
                    ResponseModel.IsSuccess = _Model.IsSuccess;
                    ResponseModel.Data = _Model.Data;
                }

                // Return success message with valid GSTIN count
                return Ok(new { success = ResponseModel.IsSuccess, validGstins = apiGstinCount, data = ResponseModel.Data, message = message });

            }
            catch (Exception ex)
            {
                ResponseModel.IsSuccess = false;
                ResponseModel.ErrorMessage = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
                // Any other failure, such as an unreadable workbook or a service exception,
                // becomes a 500 with the error text.
                return StatusCode(500, new { success = false, errorMessage = ResponseModel.ErrorMessage });
            }
        }

        [HttpPost]
        public PartialViewResult BindInValidGSTIN(string Data)
        {
            string list = JsonConvert.DeserializeObject<string>(Data);
            var InValidGSTIN = JsonConvert.DeserializeObject<List<string>>(list);
            return PartialView("_InvalidGSTIN", InValidGSTIN);
        }

        [HttpPost]
        public async Task<IActionResult> FncUpdateGSTINList(List<string> gstins)
        {
            try
            {
                // Prepare counters for the GSTINs
                int gstinCount = gstins.Count;
                int apiGstinCount = 0;
                string message = "";
                int skippedGstinCount = 0;

                // Prepare the GSTFillingTrackerRequest object and send to API
                GSTFillingTrackerRequest request = new GSTFillingTrackerRequest
                {
                    RegistrationId = registrationID,
                    GSTNumbers = gstins
                };
                string response = await _IGSTAPIINtegration.AddGSTNumberToUser(request);

                // Deserialize the API response into a ResponseModel object
                ResponseModel _Model = JsonConvert.DeserializeObject<ResponseModel>(response);

                // A failed service call leaves ResponseModel untouched, so success and data come
                // from its initial values and message stays empty.
                if (_Model.IsSuccess)
                {
                    if (!string.IsNullOrEmpty(_Model.Data))
                    {
                        try
                        {
                            // Deserialize the response data to get the GSTINs the API did not accept
                            List<string> returnedGstinList = JsonConvert.DeserializeObject<List<string>>(_Model.Data);
                            apiGstinCount = returnedGstinList.Count;
                            if (apiGstinCount > 0)
                            {
                                // Calculate message
                                int uploadedCount = gstinCount - apiGstinCount;
                                message = $"We have uploaded {uploadedCount} Out of {gstinCount} GSTIN. Please check the remaining GST and try submitting again";
                            }
                            else
                            {
                                message = $"We have uploaded all {gstinCount} GSTIN you uploaded.";
                            }

                        }
                        catch (JsonException)
                        {
                            message = "An error occurred while processing the invalid GSTINs. Please try again.";
                        }
                    }
                    ResponseModel.IsSuccess = _Model.IsSuccess;
                    ResponseModel.Data = _Model.Data;
                }

                // Return success message with valid GSTIN count
                return Ok(new { success = ResponseModel.IsSuccess, validGstins = apiGstinCount, data = ResponseModel.Data, message = message });

            }
            catch (Exception ex)
            {
                ResponseModel.IsSuccess = false;
                ResponseModel.ErrorMessage = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
                // Exceptions from the service call or decoding are reported as a 500 with the
                // inner message when present.
                return StatusCode(500, new { success = false, errorMessage = ResponseModel.ErrorMessage });
            }
        }

        #endregion
    }
}
