/*
 * Serves the public site: static pages, detail pages looked up through the id passed to the
 * ...ByUrl services, and AJAX endpoints for case laws, notifications, cases and news feeds. Every
 * data call goes to _LegalModelFactory or _IPCRWebBinding, which return JSON text that is read
 * first as a ResponseModel envelope and then, from its Data, as the page model. List pages work in
 * two calls: a GetPagination... action returns one page as JSON with paging figures, and its Data
 * string has the shape that the matching Load...PaginatedListData action turns back into a list
 * and renders as a partial view. The ResponseModel field is the reply object that most JSON
 * actions fill in and return.
 */
using APModels;
using APModels.DatabaseModels;
using APModels.EntityManager;
using APModels.ResponseModel;
using APModels.UtilityModel;
using APBusinessCore.Website;
using APUtility.Enum;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using APBusinessCore.Legal;
using Microsoft.AspNetCore.Hosting;
using TelleLia.Pagination;
using APModels.FileUpload;

namespace TelleLia.Controllers
{
    public class HomeController : BaseController<HomeController>
    {        
        private readonly ILegalModelFactory _LegalModelFactory;
        private readonly IPCRWebBinding _IPCRWebBinding;
        /// <summary>
        /// _hostingEnvironment, _FileUpload, _configurations and _weblinks are used here only to
        /// hand over to the contact-us attachment upload.
        /// </summary>
        private readonly IWebHostEnvironment _hostingEnvironment;
        protected readonly IFileUpload _FileUpload;
        protected readonly Configration _configurations;

        private WebLinkConfiguration _weblinks { get; }

        /// <summary>
        /// Shared reply object for this controller instance; the paging actions set IsSuccess only
        /// to true, so for an empty page the reply keeps whatever state this field already had.
        /// </summary>
        ResponseModel ResponseModel = new ResponseModel();



        /// <summary>
        /// Options are unwrapped once through .Value, so _configurations and _weblinks hold the
        /// bound settings objects for the life of the controller.
        /// </summary>
        public HomeController(ILegalModelFactory legalModelFactory, IOptions<Configration> configurations, IOptions<WebLinkConfiguration> weblinks, IFileUpload fileUpload, IPCRWebBinding IPCRWebBinding, IWebHostEnvironment hostingEnvironment, IHttpContextAccessor contextAccessor) : base(contextAccessor)
        {
            _LegalModelFactory = legalModelFactory;
            _hostingEnvironment = hostingEnvironment;
            _IPCRWebBinding = IPCRWebBinding;
            _configurations = configurations.Value;
            _weblinks = weblinks.Value;
            _FileUpload = fileUpload;         
        }

        public IActionResult CaseLaws()
        {
            // Turns each CourtName member into a Value/Name pair for the view, e.g. a member with
            // value 1 becomes Value 1 and Name its identifier; InFavourOf is built the same way.
            ViewBag.CourtName = Enum.GetValues(typeof(APUtility.Enum.Constants.CourtName)).Cast<APUtility.Enum.Constants.CourtName>().Select(rt => new APUtility.Enum.EnumToClass() { Value = (int?)rt, Name = rt.ToString() }).ToList();
            ViewBag.InFavourOf = Enum.GetValues(typeof(APUtility.Enum.Constants.InFavourOf)).Cast<APUtility.Enum.Constants.InFavourOf>().Select(rt => new APUtility.Enum.EnumToClass() { Value = (int?)rt, Name = rt.ToString() }).ToList();
            return View();
        }

        public IActionResult Notifications()
        {
            return View();
        }

public async Task<IActionResult> CaseLawsDetail(string id)
{
    // registrationID goes to the view and is also passed to GetDetailByUrl along with the id.
    ViewBag.RegistrationId = registrationID;

    // Starts as an empty model so the view still receives a non-null model when the lookup reports
    // failure.
    caselawfrontendbind detail = new caselawfrontendbind();
    // Data is read as case law JSON only when IsSuccess is true; otherwise the empty model above
    // is rendered.
    var getData = JsonConvert.DeserializeObject<ResponseModel>(await _LegalModelFactory.GetDetailByUrl(id, registrationID));
    if (getData.IsSuccess)
    {
        detail = JsonConvert.DeserializeObject<caselawfrontendbind>(getData.Data);
    }
    // The same enum lists as CaseLaws are rebuilt here because ViewBag does not carry over between
    // requests.
    ViewBag.CourtName = Enum.GetValues(typeof(APUtility.Enum.Constants.CourtName)).Cast<APUtility.Enum.Constants.CourtName>().Select(rt => new APUtility.Enum.EnumToClass() { Value = (int?)rt, Name = rt.ToString() }).ToList();
    ViewBag.InFavourOf = Enum.GetValues(typeof(APUtility.Enum.Constants.InFavourOf)).Cast<APUtility.Enum.Constants.InFavourOf>().Select(rt => new APUtility.Enum.EnumToClass() { Value = (int?)rt, Name = rt.ToString() }).ToList();

    return View(detail);
}



        public async Task<IActionResult> NotificationDetail(string id)
        {

            // Empty default that is rendered unchanged if the service reports failure.
            Notification detail = new Notification();

            var getData = JsonConvert.DeserializeObject<ResponseModel>(await _LegalModelFactory.GetNotificationDetailByUrl(id));
            if (getData.IsSuccess)
            {
                detail = JsonConvert.DeserializeObject<Notification>(getData.Data);
            }

            return View(detail);
        }
        public IActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Fixed attribute routes give these static pages paths such as /legal and /privacy-policy
        /// instead of the controller/action pattern.
        /// </summary>
        [Route("legal")]
        public IActionResult legal()
        {
            return View();
        }

        [Route("refund-policy")]
        public IActionResult RefundPolicy()
        {
            return View();
        }

        [Route("privacy-policy")]
        public IActionResult privacypolicy()
        {
            return View();
        }

        [Route("terms-and-condition")]
        public IActionResult termsandconditions()
        {
            return View();
        }
        public IActionResult Subscription()
        {
            return View();
        }

        [Route("Login")]
        public IActionResult Login(string ReturnUrl)
        {
            // ReturnUrl is handed to the view untouched; ProfessionType is listed as Value/Name
            // pairs like the court lists.
            ViewBag.ReturnUrl = ReturnUrl;
            ViewBag.Profession = Enum.GetValues(typeof(APUtility.Enum.Constants.ProfessionType)).Cast<APUtility.Enum.Constants.ProfessionType>().Select(rt => new APUtility.Enum.EnumToClass() { Value = (int?)rt, Name = rt.ToString() }).ToList();
            return View();
        }

        [HttpPost]
        public async Task<JsonResult> FncSendContactUsQuery(IFormCollection formCollection)
        {
            try
            {
                // Fields are copied from the form by key, so a field the form did not send reaches
                // the Name check as null or empty.
                Contactus objdata = new Contactus();
                objdata.Name = formCollection["Name"];
                objdata.CompanyName = formCollection["CompanyName"];
                objdata.Phone = formCollection["Phone"];
                objdata.Email = formCollection["Email"];
                objdata.Subject = formCollection["Subject"];
                objdata.Message = formCollection["Message"];
                objdata.QueryType = formCollection["QueryType"];
                // Storage path handed to the upload job for the attachments.
                var BucketName = "Contactus/files";
                var Files = formCollection.Files.ToList<IFormFile>();

                // Only Name is checked here; other fields go to the service as sent. The message's
                // @Type placeholder is replaced with "Name", so the error names the missing field.
                if (string.IsNullOrEmpty(objdata.Name))
                {
                    ResponseModel.IsSuccess = false;
                    ResponseModel.ErrorMessage = APUtility.StaticMessages.Messages.PleaseEnterMessage.Replace("@Type", "Name");
                }
                else
                {
                    // The query is saved first; attachments are uploaded only after a successful
                    // save because the upload takes the saved record's ID.
                    ResponseModel = JsonConvert.DeserializeObject<ResponseModel>(await _IPCRWebBinding.contactdata(objdata));
                    if (ResponseModel.IsSuccess)
                    {
                        APModels.DatabaseModels.Contactus objfiles = JsonConvert.DeserializeObject<APModels.DatabaseModels.Contactus>(ResponseModel.Data);
                        // With no attachments the save result is returned without any upload.
                        if (Files.Count > 0)
                        {
                            // UploadcontactusFiles is called without await and its result is not
                            // checked, so the reply reflects only the save.
                            Commonfunction.HangfireBackgroundJobs bk = new Commonfunction.HangfireBackgroundJobs();
                            bk.UploadcontactusFiles(Files, BucketName, _hostingEnvironment, _weblinks, _configurations, _FileUpload, objfiles.ID, _IPCRWebBinding);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ResponseModel.IsSuccess = false;
                // The inner exception message is preferred when present; both branches end by
                // returning the same { ResponseModel } shape.
                if (ex.InnerException != null)
                {
                    ResponseModel.ErrorMessage = ex.InnerException.Message; 
                    return Json(new
                    {
                        ResponseModel
                    });
                }
                else
                    ResponseModel.ErrorMessage = ex.Message;
            }

            return Json(new
            {
                ResponseModel
            });
        }

        [HttpGet]
        public async Task<JsonResult> GetPaginationForCaseLaw(string SearchText, int PageNumber, int PageSize, string OrderBy, string OrderDir)
        {         
            // The service returns a tuple: Item1 holds the page's rows as JSON and Item2 is a
            // count handed on to PaginatedList.Create.
            var result = await _LegalModelFactory.GetCaseLawDataForFrontend(SearchText, PageNumber, PageSize, OrderBy, OrderDir);

            var lists = JsonConvert.DeserializeObject<List<CasesManagement>>(result.Item1);

            // Create receives the rows, the requested page number and size, and Item2; the paging
            // figures in the reply are all read from this object.
            var paginatedList = PaginatedList<CasesManagement>.Create(lists.AsQueryable<CasesManagement>(), PageNumber, PageSize, result.Item2);

            // IsSuccess is only ever set to true here; a page with no rows leaves it as the field
            // already held it.
            if (paginatedList.Count > 0)
            {
                ResponseModel.IsSuccess = true;
            }

            // Data carries the serialized page; this string is what LoadCaseLawPaginatedListData
            // deserializes to render the rows.
            ResponseModel.Data = JsonConvert.SerializeObject(paginatedList);

            return Json(new
            {
                ResponseModel,
                paginatedList.TotalPages,
                paginatedList.PageIndex,
                paginatedList.RecordCount,
                paginatedList.HasNextPage,
                paginatedList.HasPreviousPage
            });

        }

        [HttpPost]
        public PartialViewResult LoadCaseLawPaginatedListData(string Data)
        {
            // Turns posted JSON back into case records and renders them with the _CaseLawLists
            // partial.
            var objListFields = JsonConvert.DeserializeObject<List<CasesManagement>>(Data);
            return PartialView("_CaseLawLists", objListFields);
        }

        [HttpGet]
        public PartialViewResult BindCaseLawPartialPage(long Id)
        {
            // Synchronous lookup by numeric Id; the envelope's Data is deserialized straight into
            // the model for _CaseLawDetail without looking at IsSuccess.
            var response = _LegalModelFactory.CaseLawDetailById(Id);
            var getData = JsonConvert.DeserializeObject<ResponseModel>(response);
            return PartialView("_CaseLawDetail", JsonConvert.DeserializeObject<CasesManagement>(getData.Data));
        }

        [HttpGet]
        public async Task<JsonResult> GetPaginationForNotification(string SearchText, int PageNumber, int PageSize, string OrderBy, string OrderDir)
        {
            // Every notification page request uses category 2.
            var categoryID = 2;

            // Same tuple as the case law paging: Item1 is the rows as JSON, Item2 the count passed
            // to Create.
            var result = await _LegalModelFactory.GetNotificationForFrontend(SearchText, PageNumber, PageSize, OrderBy, OrderDir, categoryID);

            var lists = JsonConvert.DeserializeObject<List<Notification>>(result.Item1);

            var paginatedList = PaginatedList<Notification>.Create(lists.AsQueryable<Notification>(), PageNumber, PageSize, result.Item2);

            if (paginatedList.Count > 0)
            {
                ResponseModel.IsSuccess = true;
            }

            ResponseModel.Data = JsonConvert.SerializeObject(paginatedList);

            return Json(new
            {
                ResponseModel,
                paginatedList.TotalPages,
                paginatedList.PageIndex,
                paginatedList.RecordCount,
                paginatedList.HasNextPage,
                paginatedList.HasPreviousPage
            });

        }

        [HttpPost]
        public PartialViewResult LoadNotificationPaginatedListData(string Data)
        {
            // Renders posted notification JSON with the _NotificationLists partial.
            var objListFields = JsonConvert.DeserializeObject<List<Notification>>(Data);
            return PartialView("_NotificationLists", objListFields);
        }

        /// <summary>
        /// Saves a bookmark for ReportId using registrationID and returns the service's reply
        /// unchanged.
        /// </summary>
        public async Task<JsonResult> Bookmark(long ReportId, long RegID)
        {
            ResponseModel = JsonConvert.DeserializeObject<ResponseModel>(await _IPCRWebBinding.SaveBookmark(ReportId, registrationID));

            return Json(new
            {
                ResponseModel
            });
        }

        [HttpGet]
        public async Task<JsonResult> GetPaginationForCase(string SearchText, int PageNumber, int PageSize, string OrderBy, string OrderDir)
        {
            // Unlike the other paging actions, failures here are caught and sent back as an error
            // reply, preferring the inner exception message.
            try
            {
                // Case rows come from _IPCRWebBinding rather than the legal factory, in the same
                // (JSON, count) tuple form.
                var result = await _IPCRWebBinding.GetcaseData(SearchText, PageNumber, PageSize, OrderBy, OrderDir);

                var lists = JsonConvert.DeserializeObject<List<CasesManagement>>(result.Item1);

                var paginatedList = PaginatedList<CasesManagement>.Create(lists.AsQueryable<CasesManagement>(), PageNumber, PageSize, result.Item2);

                if (paginatedList.Count > 0)
                {
                    ResponseModel.IsSuccess = true;
                }

                ResponseModel.Data = JsonConvert.SerializeObject(paginatedList);

                return Json(new
                {
                    ResponseModel,
                    paginatedList.TotalPages,
                    paginatedList.PageIndex,
                    paginatedList.RecordCount,
                    paginatedList.HasNextPage,
                    paginatedList.HasPreviousPage
                });
            }
            catch (Exception EX)
            {
                ResponseModel.IsSuccess = false;
                ResponseModel.ErrorMessage = EX.InnerException != null ? EX.InnerException.Message : EX.Message;
                // The error reply carries only ResponseModel, without the paging figures of the
                // success reply.
                return Json(new
                {
                    ResponseModel
                });
            }
        }

        [HttpPost]
        public PartialViewResult LoadCasePaginatedListData(string Data)
        {
            // Both this and LoadCaseListPaginatedListData deserialize case JSON the same way and
            // differ only in the partial used: _CaseList or _CaseForDetailList.
            var objListFields = JsonConvert.DeserializeObject<List<CasesManagement>>(Data);
            return PartialView("_CaseList", objListFields);
        }

        [HttpPost]
        public PartialViewResult LoadCaseListPaginatedListData(string Data)
        {
            var objListFields = JsonConvert.DeserializeObject<List<CasesManagement>>(Data);
            return PartialView("_CaseForDetailList", objListFields);
        }


        public IActionResult NewsFeeds()
        {
            return View();
        }

        public async Task<IActionResult> NewsFeedsDetail(string id)
        {
            // Empty model kept when the news feed lookup reports failure, as in the other detail
            // pages.
            NewsFeeds detail = new NewsFeeds();

            var getData = JsonConvert.DeserializeObject<ResponseModel>(await _LegalModelFactory.GetNewsFeedsByUrl(id));
            if (getData.IsSuccess)
            {
                detail = JsonConvert.DeserializeObject<NewsFeeds>(getData.Data);
            }

            return View(detail);
        }

        [HttpGet]
        public async Task<JsonResult> GetPaginationForNewsfeeds(string SearchText, int PageNumber, int PageSize, string OrderBy, string OrderDir)
        {
            // Same paging flow as GetPaginationForCaseLaw with news feed rows and no error
            // handling, so a failed call or unreadable JSON throws out of the action.
            var result = await _LegalModelFactory.GetNewsFeedsForFrontend(SearchText, PageNumber, PageSize, OrderBy, OrderDir);

            var lists = JsonConvert.DeserializeObject<List<NewsFeeds>>(result.Item1);

            var paginatedList = PaginatedList<NewsFeeds>.Create(lists.AsQueryable<NewsFeeds>(), PageNumber, PageSize, result.Item2);

            if (paginatedList.Count > 0)
            {
                ResponseModel.IsSuccess = true;
            }

            ResponseModel.Data = JsonConvert.SerializeObject(paginatedList);

            return Json(new
            {
                ResponseModel,
                paginatedList.TotalPages,
                paginatedList.PageIndex,
                paginatedList.RecordCount,
                paginatedList.HasNextPage,
                paginatedList.HasPreviousPage
            });

        }

        /// <summary>
        /// Renders posted news feed JSON with _NewsFeedslist; having no HttpPost attribute, it
        /// answers any HTTP verb.
        /// </summary>
        public PartialViewResult LoadNewsfeedsPaginatedListData(string Data)
        {
            var objListFields = JsonConvert.DeserializeObject<List<NewsFeeds>>(Data);
            return PartialView("_NewsFeedslist", objListFields);
        }
    }
}
