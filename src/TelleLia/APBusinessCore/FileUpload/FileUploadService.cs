using System.IO;
using APModels.FileUpload;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

namespace APBusinessCore.FileUpload
{
    public class FileUploadService : IFileUpload
    {
        private readonly IWebHostEnvironment _hostingEnvironment;

        public FileUploadService(IWebHostEnvironment hostingEnvironment)
        {
            _hostingEnvironment = hostingEnvironment;
        }

        public string UploadFile(IFormFile file, string BucketName)
        {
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
