/*
 * Serves lookup data to the web client as JSON for drop-downs and check-box lists: states, cities,
 * industries, legal categories, judges, parties, counsel and courts. The State and Industry
 * services return a serialized ResponseModel whose Data is itself a JSON string. Each of those
 * actions deserializes the envelope, then deserializes Data into entity rows, projects every row
 * to a Text/Value pair and serializes that list back into Data, so the client has to parse Data a
 * second time. The legal factory returns typed lists directly, so those actions only project the
 * rows and treat an empty list as failure. Every action writes into the one ResponseModel field
 * and returns it.
 */
using APBusinessCore.Legal;
using APBusinessCore.State;
using APModels.DatabaseModels;
using APModels.ResponseModel;
using APModels.UtilityModel;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using APBusinessCore.Industry;

namespace TelleLia.Controllers
{
    public class HelperController : BaseController<HelperController>
    {

        /// <summary>
        /// Supplies the judge, party, counsel, state and court lists as typed collections with a
        /// Count, not as JSON envelopes.
        /// </summary>
        private readonly ILegalModelFactory _LegalModelFactory;
        /// <summary>
        /// Returns state and city lists as JSON-encoded ResponseModel strings.
        /// </summary>
        private readonly IState _State;
        /// <summary>
        /// Returns industry and category catalogs, and per-user selections, as JSON-encoded
        /// ResponseModel strings that must be awaited.
        /// </summary>
        private readonly IIndustry _Industry;
        /// <summary>
        /// Every action fills this same instance. Members an action does not assign keep whatever
        /// value the instance already held. For example, a failed envelope leaves Data untouched,
        /// and the drop-down failure branches set ErrorMessage without clearing Data.
        /// </summary>
        private ResponseModel ResponseModel = new ResponseModel();
        /// <summary>
        /// The context accessor is only forwarded to the base controller; the three services are
        /// kept for the actions below.
        /// </summary>
        public HelperController(ILegalModelFactory legalModelFactory, IState State, IIndustry Industry, IHttpContextAccessor contextAccessor) : base(contextAccessor)
        {
            _Industry = Industry;
            _State = State;
            _LegalModelFactory = legalModelFactory;
        }


        [HttpGet]
        public JsonResult FncGetDataForStates()
        {
            // ListOfState returns the envelope as a string, so it is parsed here before IsSuccess
            // can be read.
            ResponseModel ResponseModel1 = JsonConvert.DeserializeObject<ResponseModel>(_State.ListOfState());
            // Only a successful envelope is expected to carry a Data payload that can be
            // projected; on failure Data is left as it was.
            if (ResponseModel1.IsSuccess)
            {
                // Maps each state to StateName as Text and StateId as Value. A row with StateId 5
                // becomes a pair with Value 5, in the same order the service listed the rows.
                var ListOfState = (from p in JsonConvert.DeserializeObject<List<States>>(ResponseModel1.Data)
                                   select new TextValueBindingModel()
                                   {
                                       Text = p.StateName,
                                       Value = p.StateId
                                   }).ToList();
                // Data is string-typed, so the projected list is serialized again rather than
                // stored as objects.
                ResponseModel.Data = JsonConvert.SerializeObject(ListOfState);
            }
            // Copied on both branches, so the caller always sees the service's own status and
            // messages, including a success message on failure if the service sent one.
            ResponseModel.IsSuccess = ResponseModel1.IsSuccess;
            ResponseModel.ErrorMessage = ResponseModel1.ErrorMessage;
            ResponseModel.SuccessMessage = ResponseModel1.SuccessMessage;

            return Json(ResponseModel);
        }
        [HttpGet]
        public JsonResult FncGetDataForCities(int StateId)
        {
            // StateId is passed straight through unchecked; an unknown or zero id gets whatever
            // envelope the service returns for it.
            ResponseModel ResponseModel1 = JsonConvert.DeserializeObject<ResponseModel>(_State.ListOfCityByState(StateId));
            if (ResponseModel1.IsSuccess)
            {
                // Same CityName/CityId projection as the all-cities action below; only the source
                // call differs.
                var ListOfCity = (from p in JsonConvert.DeserializeObject<List<City>>(ResponseModel1.Data)
                                  select new TextValueBindingModel()
                                  {
                                      Text = p.CityName,
                                      Value = p.CityId
                                  }).ToList();
                ResponseModel.Data = JsonConvert.SerializeObject(ListOfCity);
            }
            ResponseModel.IsSuccess = ResponseModel1.IsSuccess;
            ResponseModel.ErrorMessage = ResponseModel1.ErrorMessage;
            ResponseModel.SuccessMessage = ResponseModel1.SuccessMessage;

            return Json(ResponseModel);
        }
        [HttpGet]
        public JsonResult FncGetDataAllCity()
        {
            // Lists cities across all states; the output shape matches the per-state action, so
            // the same client binding can consume either.
            ResponseModel ResponseModel1 = JsonConvert.DeserializeObject<ResponseModel>(_State.ListOfCity());
            if (ResponseModel1.IsSuccess)
            {
                var ListOfCity = (from p in JsonConvert.DeserializeObject<List<City>>(ResponseModel1.Data)
                                  select new TextValueBindingModel()
                                  {
                                      Text = p.CityName,
                                      Value = p.CityId
                                  }).ToList();
                ResponseModel.Data = JsonConvert.SerializeObject(ListOfCity);
            }
            ResponseModel.IsSuccess = ResponseModel1.IsSuccess;
            ResponseModel.ErrorMessage = ResponseModel1.ErrorMessage;
            ResponseModel.SuccessMessage = ResponseModel1.SuccessMessage;

            return Json(ResponseModel);
        }

        [HttpGet]
        public async Task<JsonResult> FncGetAllIndustriesDataForCheckBox()
        {
            // Starts empty so that, if the user's mappings cannot be read, the Any test below
            // simply marks every industry as unselected.
            List<UserIndustryMapping> listuserindustry = new List<UserIndustryMapping>();
            List<APModels.DatabaseModels.Industry> lstindu = new List<APModels.DatabaseModels.Industry>();
            // The catalog and the user's mappings are fetched one after the other; both must
            // finish before any flags are computed.
            ResponseModel ResponseModel1 = JsonConvert.DeserializeObject<ResponseModel>(await _Industry.IndustriesList());
            // registrationID comes from the base controller and selects whose saved industries are
            // marked.
            ResponseModel ResponseModel2 = JsonConvert.DeserializeObject<ResponseModel>(await _Industry.selectIndustriesByUser(registrationID));
            // Gated on the user lookup; the catalog itself is read again inside the next block on
            // its own success flag.
            if (ResponseModel2.IsSuccess)
            {
                lstindu = JsonConvert.DeserializeObject<List<APModels.DatabaseModels.Industry>>(ResponseModel1.Data);
                listuserindustry = JsonConvert.DeserializeObject<List<UserIndustryMapping>>(ResponseModel2.Data);
            }
            // The reported status and messages come only from the catalog call. A failed user
            // lookup therefore still returns success, with every box unchecked.
            if (ResponseModel1.IsSuccess)
            {
                // Each catalog row is tested against the user's mappings by IndustryId. With
                // catalog ids 1, 2 and 3 and one mapping for id 2, the result flags only id 2 as
                // selected. The cost is catalog size times mapping count.
                var ListOfIndustries = (from p in JsonConvert.DeserializeObject<List<APModels.DatabaseModels.Industry>>(ResponseModel1.Data)
                                        select new TextValueWithSelectedBindingValue()
                                        {
                                            Text = p.IndustryName,
                                            Value = p.IndustryId,
                                            IsSelected = listuserindustry.Any(x => x.IndustryId == p.IndustryId)
                                        }).ToList();
                ResponseModel.Data = JsonConvert.SerializeObject(ListOfIndustries);
            }
            // As with the other envelope-based actions, these three members mirror the catalog
            // envelope rather than the user lookup.
            ResponseModel.IsSuccess = ResponseModel1.IsSuccess;
            ResponseModel.ErrorMessage = ResponseModel1.ErrorMessage;
            ResponseModel.SuccessMessage = ResponseModel1.SuccessMessage;

            return Json(ResponseModel);
        }
        [HttpGet]
        public async Task<JsonResult> FncGetAllCategoriesDataForCheckBox()
        {
            // Empty default so a failed user lookup leaves every category unselected instead of
            // leaving the Any test with nothing to search.
            List<UserCategoryMapping> listusercategory = new List<UserCategoryMapping>();
            List<LegalCategory> lstcategory = new List<LegalCategory>();
            // Category catalog first, then the user's saved categories for the same
            // registrationID, both awaited in order.
            ResponseModel ResponseModel1 = JsonConvert.DeserializeObject<ResponseModel>(await _Industry.CategoriesList());
            ResponseModel ResponseModel2 = JsonConvert.DeserializeObject<ResponseModel>(await _Industry.selectCategoryByUser(registrationID));
            // When the user lookup succeeds, both payloads are deserialized, so this path expects
            // the catalog Data to be parseable as well.
            if (ResponseModel2.IsSuccess)
            {
                lstcategory = JsonConvert.DeserializeObject<List<LegalCategory>>(ResponseModel1.Data);
                listusercategory = JsonConvert.DeserializeObject<List<UserCategoryMapping>>(ResponseModel2.Data);
            }
            if (ResponseModel1.IsSuccess)
            {
                // Matches on CategoryId. A catalog of categories 10 and 11 with a user mapping for
                // 11 yields 10 unchecked and 11 checked.
                var ListOfCategories =(from p in JsonConvert.DeserializeObject<List<LegalCategory>>(ResponseModel1.Data)
                                       select new TextValueWithSelectedBindingValue()
                                         {
                                             Text = p.CategoryName,
                                             Value = p.CategoryId,
                                             IsSelected = listusercategory.Any(x => x.CategoryId == p.CategoryId)
                                         }).ToList();
                ResponseModel.Data = JsonConvert.SerializeObject(ListOfCategories);
            }
            // Status reflects only the catalog call; the user lookup's outcome never reaches the
            // client.
            ResponseModel.IsSuccess = ResponseModel1.IsSuccess;
            ResponseModel.ErrorMessage = ResponseModel1.ErrorMessage;
            ResponseModel.SuccessMessage = ResponseModel1.SuccessMessage;

            return Json(ResponseModel);
        }
        [HttpGet]
        public async Task<JsonResult> FncGetAllIndustryDataForDropDown()
        {
            // Same industry catalog as the check-box action but without the per-user lookup, so no
            // selection flag is produced.
            ResponseModel ResponseModel1 = JsonConvert.DeserializeObject<ResponseModel>(await _Industry.IndustriesList());
            if (ResponseModel1.IsSuccess)
            {
                // Plain Text/Value pairs for a select list: IndustryName and IndustryId.
                var ListOfUserIndustry = (from p in JsonConvert.DeserializeObject<List<APModels.DatabaseModels.Industry>>(ResponseModel1.Data)
                                          select new TextValueBindingModel()
                                          {
                                              Text = p.IndustryName,
                                              Value = p.IndustryId
                                          }).ToList();
                ResponseModel.Data = JsonConvert.SerializeObject(ListOfUserIndustry);
            }
            ResponseModel.IsSuccess = ResponseModel1.IsSuccess;
            ResponseModel.ErrorMessage = ResponseModel1.ErrorMessage;
            ResponseModel.SuccessMessage = ResponseModel1.SuccessMessage;

            return Json(ResponseModel);
        }
        [HttpGet]
        public async Task<JsonResult> FncGetAllCategoryDataForDropDown()
        {
            // Category counterpart of the industry drop-down, projecting CategoryName and
            // CategoryId.
            ResponseModel ResponseModel1 = JsonConvert.DeserializeObject<ResponseModel>(await _Industry.CategoriesList());
            if (ResponseModel1.IsSuccess)
            {
                var ListOfUserCategory = (from p in JsonConvert.DeserializeObject<List<LegalCategory>>(ResponseModel1.Data)
                                          select new TextValueBindingModel()
                                          {
                                              Text = p.CategoryName,
                                              Value = p.CategoryId
                                          }).ToList();
                ResponseModel.Data = JsonConvert.SerializeObject(ListOfUserCategory);
            }
            ResponseModel.IsSuccess = ResponseModel1.IsSuccess;
            ResponseModel.ErrorMessage = ResponseModel1.ErrorMessage;
            ResponseModel.SuccessMessage = ResponseModel1.SuccessMessage;

            return Json(ResponseModel);
        }
        [HttpGet]
        public async Task<JsonResult> FncGetJudgeDropDown(long Id)
        {
            // The factory returns the rows directly, so there is no envelope status to copy and
            // success is decided here from the row count.
            var JudgeDropDown = await _LegalModelFactory.JudgeDropDown(Id);
            // An empty result is reported as a failure, not as success with an empty list, so the
            // client must treat "No data found" as the empty case.
            if (JudgeDropDown.Count > 0)
            {
                var DropDown = (from p in JudgeDropDown
                                select new TextValueBindingModel()
                                {
                                    Text = p.JudgeName,
                                    Value = p.JudgeID
                                }).ToList();
                // Set explicitly because there is no service envelope to copy a status from.
                ResponseModel.IsSuccess = true;
                ResponseModel.Data = JsonConvert.SerializeObject(DropDown);
            }
            else
            {
                // The failure branch sets only the flag and a fixed message; Data and
                // SuccessMessage keep whatever the instance already held.
                ResponseModel.IsSuccess = false;
                ResponseModel.ErrorMessage = "No data found";
            }
            return Json(ResponseModel);
        }

        [HttpGet]
        public async Task<JsonResult> FncGetPartyDropDown(long Id)
        {
            // Same count-gated pattern as the judge list, projecting PartyName and PartyID for the
            // given Id.
            var PartyDropDown = await _LegalModelFactory.PartyDropDown(Id);
            if (PartyDropDown.Count > 0)
            {
                var DropDown = (from p in PartyDropDown
                                select new TextValueBindingModel()
                                {
                                    Text = p.PartyName,
                                    Value = p.PartyID
                                }).ToList();
                ResponseModel.IsSuccess = true;
                ResponseModel.Data = JsonConvert.SerializeObject(DropDown);
            }
            else
            {
                ResponseModel.IsSuccess = false;
                ResponseModel.ErrorMessage = "No data found";
            }
            return Json(ResponseModel);
        }

        [HttpGet]
        public async Task<JsonResult> FncGetCounselNameDropDown(long Id)
        {
            // Counsel rows for the given Id, projected to CounselName and CounselID, with the same
            // empty-means-failure rule.
            var CounselNameDropDown = await _LegalModelFactory.CounselNameDropDown(Id);
            if (CounselNameDropDown.Count > 0)
            {
                var DropDown = (from p in CounselNameDropDown
                                select new TextValueBindingModel()
                                {
                                    Text = p.CounselName,
                                    Value = p.CounselID
                                }).ToList();
                ResponseModel.IsSuccess = true;
                ResponseModel.Data = JsonConvert.SerializeObject(DropDown);
            }
            else
            {
                ResponseModel.IsSuccess = false;
                ResponseModel.ErrorMessage = "No data found";
            }
            return Json(ResponseModel);
        }


        [HttpGet]
        public async Task<JsonResult> FncGetStateDropDown()
        {
            // Takes no argument; the whole state list from the legal factory is projected to
            // StateName and StateId.
            var StateDropDown = await _LegalModelFactory.StateDropDown();
            if (StateDropDown.Count > 0)
            {
                var DropDown = (from p in StateDropDown
                                select new TextValueBindingModel()
                                {
                                    Text = p.StateName,
                                    Value = p.StateId
                                }).ToList();
                ResponseModel.IsSuccess = true;
                ResponseModel.Data = JsonConvert.SerializeObject(DropDown);
            }
            else
            {
                ResponseModel.IsSuccess = false;
                ResponseModel.ErrorMessage = "No data found";
            }
            return Json(ResponseModel);
        }
        [HttpGet]
        public async Task<JsonResult> FncGetCourtNameDropDown()
        {
            // Court list with no filter, projected to CourtName and CourtId; an empty list yields
            // the same fixed error message.
            var CourtNameDropDown = await _LegalModelFactory.CourtNameDropDown();
            if (CourtNameDropDown.Count > 0)
            {
                var DropDown = (from p in CourtNameDropDown
                                select new TextValueBindingModel()
                                {
                                    Text = p.CourtName,
                                    Value = p.CourtId
                                }).ToList();
                ResponseModel.IsSuccess = true;
                ResponseModel.Data = JsonConvert.SerializeObject(DropDown);
            }
            else
            {
                ResponseModel.IsSuccess = false;
                ResponseModel.ErrorMessage = "No data found";
            }
            return Json(ResponseModel);
        }



        [HttpGet]
        public async Task<JsonResult> FncGetlistJudgeDropDown(long Id)
        {
            // Uses JudgelistDropDown instead of JudgeDropDown but produces the same pair shape, so
            // a client can switch between the two endpoints without changing its binding.
            var JudgeDropDown = await _LegalModelFactory.JudgelistDropDown(Id);
            if (JudgeDropDown.Count > 0)
            {
                var DropDown = (from p in JudgeDropDown
                                select new TextValueBindingModel()
                                {
                                    Text = p.JudgeName,
                                    Value = p.JudgeID
                                }).ToList();
                ResponseModel.IsSuccess = true;
                ResponseModel.Data = JsonConvert.SerializeObject(DropDown);
            }
            else
            {
                ResponseModel.IsSuccess = false;
                ResponseModel.ErrorMessage = "No data found";
            }
            return Json(ResponseModel);
        }

        [HttpGet]
        public async Task<JsonResult> FncGetlistPartyDropDown(long Id)
        {
            // List variant of the party lookup, backed by PartylistDropDown; the response shape
            // and empty handling match the non-list action.
            var PartyDropDown = await _LegalModelFactory.PartylistDropDown(Id);
            if (PartyDropDown.Count > 0)
            {
                var DropDown = (from p in PartyDropDown
                                select new TextValueBindingModel()
                                {
                                    Text = p.PartyName,
                                    Value = p.PartyID
                                }).ToList();
                ResponseModel.IsSuccess = true;
                ResponseModel.Data = JsonConvert.SerializeObject(DropDown);
            }
            else
            {
                ResponseModel.IsSuccess = false;
                ResponseModel.ErrorMessage = "No data found";
            }
            return Json(ResponseModel);
        }

        [HttpGet]
        public async Task<JsonResult> FncGetlistCounselNameDropDown(long Id)
        {
            // List variant of the counsel lookup via CounselNamelistDropDown, keeping the same
            // CounselName/CounselID mapping.
            var CounselNameDropDown = await _LegalModelFactory.CounselNamelistDropDown(Id);
            if (CounselNameDropDown.Count > 0)
            {
                var DropDown = (from p in CounselNameDropDown
                                select new TextValueBindingModel()
                                {
                                    Text = p.CounselName,
                                    Value = p.CounselID
                                }).ToList();
                ResponseModel.IsSuccess = true;
                ResponseModel.Data = JsonConvert.SerializeObject(DropDown);
            }
            else
            {
                ResponseModel.IsSuccess = false;
                ResponseModel.ErrorMessage = "No data found";
            }
            return Json(ResponseModel);
        }


        [HttpGet]
        public async Task<JsonResult> FncGetlistStateDropDown()
        {
            // StatelistDropDown counterpart of the state drop-down, with the same count check and
            // the same fixed failure message.
            var StateDropDown = await _LegalModelFactory.StatelistDropDown();
            if (StateDropDown.Count > 0)
            {
                var DropDown = (from p in StateDropDown
                                select new TextValueBindingModel()
                                {
                                    Text = p.StateName,
                                    Value = p.StateId
                                }).ToList();
                ResponseModel.IsSuccess = true;
                ResponseModel.Data = JsonConvert.SerializeObject(DropDown);
            }
            else
            {
                ResponseModel.IsSuccess = false;
                ResponseModel.ErrorMessage = "No data found";
            }
            return Json(ResponseModel);
        }
        [HttpGet]
        public async Task<JsonResult> FncGetlistCourtNameDropDown()
        {
            // CourtNamelistDropDown counterpart of the court drop-down. As in every action here,
            // the shared ResponseModel is returned whether the list was found or empty.
            var CourtNameDropDown = await _LegalModelFactory.CourtNamelistDropDown();
            if (CourtNameDropDown.Count > 0)
            {
                var DropDown = (from p in CourtNameDropDown
                                select new TextValueBindingModel()
                                {
                                    Text = p.CourtName,
                                    Value = p.CourtId
                                }).ToList();
                ResponseModel.IsSuccess = true;
                ResponseModel.Data = JsonConvert.SerializeObject(DropDown);
            }
            else
            {
                ResponseModel.IsSuccess = false;
                ResponseModel.ErrorMessage = "No data found";
            }
            return Json(ResponseModel);
        }
    }
}
