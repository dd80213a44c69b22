using System;
using System.IO;
using Microsoft.WindowsAzure.Storage;

namespace ST.Core.Common
{
    /// <summary>
    /// Profile pictures in Azure Blob Storage.
    /// </summary>
    public static class Azure
    {
        public static string containerName = "images";

        /// <summary>
        /// Downloads the blob, where it exists, into the file; false when the storage could not be read.
        /// </summary>
        public static bool DownloadBlob(string file_Path, string filename, string containerName)
        {
            try
            {
                CloudStorageAccount storageAccount = CloudStorageAccount.Parse(
                         "DefaultEndpointsProtocol=https;AccountName=YOUR_STORAGE_ACCOUNT;AccountKey=YOUR_STORAGE_KEY"
                        );
                var blockBlob = storageAccount.CreateCloudBlobClient().GetContainerReference(containerName).GetBlockBlobReference(filename);
                if (blockBlob.Exists())
                {
                    using (Stream file = System.IO.File.Create(file_Path))
                    {
                        blockBlob.DownloadToStream(file);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
