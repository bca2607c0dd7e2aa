/*
 * Response listing uploaded files, each item pairing a name with a URL; these types only hold
 * data.
 */
using System.Collections.Generic;

namespace Melverix.WeeklyReport3.ApiContract
{
    public class FileUploadResult
    {
        public FileUploadResult()
        {
            // Starts empty, so items can be added at once.
            this.ResultItemList = new List<FileUploadResultItem>();
        }

        public List<FileUploadResultItem> ResultItemList { get; set; }
    }

    public class FileUploadResultItem
    {
        public string Name { get; set; }
        public string Url { get; set; }
    }
}
