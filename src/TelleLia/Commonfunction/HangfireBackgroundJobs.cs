/*
 * Uploads the files of a contact query, or a user's image, through IFileUpload and then records
 * the resulting paths through the matching service.
 */
using System.Collections.Generic;
using System.Linq;
using APBusinessCore.Login;
using APBusinessCore.Website;
using APModels;
using APModels.FileUpload;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

namespace TelleLia.Commonfunction
{
    /// <summary>Stores uploaded files and records their paths; runs within the request.</summary>
    public class HangfireBackgroundJobs
    {
        public void UploadcontactusFiles(List<IFormFile> Files, string BucketName, IWebHostEnvironment hostingEnvironment, WebLinkConfiguration weblinks,
            Configration configurations, IFileUpload fileUpload, long ID, IPCRWebBinding IPCRWebBinding)
        {
            // Select is lazy, so the uploads run while string.Join enumerates it, before
            // UpdateContactusFiles is called. No files gives an empty string.
            var paths = Files.Select(file => fileUpload.UploadFile(file, BucketName));
            IPCRWebBinding.UpdateContactusFiles(ID, string.Join(",", paths));
        }

        public void UploadBlogFiles(List<IFormFile> Files, string BucketName, IWebHostEnvironment hostingEnvironment, WebLinkConfiguration weblinks,
            Configration configurations, IFileUpload fileUpload, long RegistrationID, ILogin Login)
        {
            // Only Files[0] is uploaded, and an empty list throws ArgumentOutOfRangeException
            // before UpdateUserImage is reached.
            Login.UpdateUserImage(RegistrationID, fileUpload.UploadFile(Files[0], BucketName));
        }
    }
}
