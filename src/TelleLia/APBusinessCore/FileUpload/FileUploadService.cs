/*
 * Stores an uploaded file in a folder under the web root and returns the path the site serves it
 * from. Only extensions on a fixed list are accepted, and each stored file gets a new random name
 * that keeps the uploaded file's extension.
 */
using System;
using System.IO;
using System.Linq;
using APModels.FileUpload;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

namespace APBusinessCore.FileUpload
{
    public class FileUploadService : IFileUpload
    {
        private readonly IWebHostEnvironment _hostingEnvironment;
        private static readonly string[] AllowedExtensions = { ".png", ".jpg", ".jpeg", ".gif", ".pdf", ".doc", ".docx", ".xls", ".xlsx", ".txt" };

        public FileUploadService(IWebHostEnvironment hostingEnvironment)
        {
            _hostingEnvironment = hostingEnvironment;
        }

        public string UploadFile(IFormFile file, string BucketName)
        {
            // The check ignores case, so "Photo.JPG" passes as ".jpg". A name with no extension
            // gives "" and is refused.
            if (!AllowedExtensions.Contains(Path.GetExtension(file.FileName).ToLowerInvariant()))
            {
                throw new InvalidOperationException($"{file.FileName} is not an image, PDF, Word, Excel or text file.");
            }
            var folder = Path.Combine(_hostingEnvironment.WebRootPath, BucketName);
            Directory.CreateDirectory(folder);
            var fileName = Path.GetRandomFileName() + Path.GetExtension(file.FileName);
            using (var stream = new FileStream(Path.Combine(folder, fileName), FileMode.Create))
            {
                file.CopyTo(stream);
            }
            return "/" + BucketName.Trim('/') + "/" + fileName;
        }
    }
}
