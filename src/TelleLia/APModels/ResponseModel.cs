/*
 * Carries an outcome with its messages and an optional redirect. Data is a plain string, so any
 * payload must already be text.
 */
namespace APModels.ResponseModel
{
    public class ResponseModel
    {
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; }
        public string SuccessMessage { get; set; }
        public string Data { get; set; }
        public bool IsRedirect { get; set; }
        public string RedirectUrl { get; set; }
        public string Url { get; set; }
    }
}
