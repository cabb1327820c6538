/*
 * Base class for the site's controllers, giving them the signed-in user's id read from the
 * request's claims.
 */
using System;
using System.Security.Claims;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace TelleLia.Controllers
{
    public class BaseController<T> : Controller
    {
        protected readonly IHttpContextAccessor _contextAccessor;

        public BaseController(IHttpContextAccessor contextAccessor)
        {
            _contextAccessor = contextAccessor;
        }

        /// <summary>The PrimarySid claim of the signed-in user, 0 when none.</summary>
        protected long registrationID
        {
            get
            {
                // TryParse leaves id at 0 when the claim is missing or not a number, so a claim of
                // "abc" also yields 0.
                long.TryParse(_contextAccessor.HttpContext?.User?.FindFirst(ClaimTypes.PrimarySid)?.Value, out long id);
                return id;
            }
        }
    }
}
