using System;
using System.Net.Http;
using System.Net.Security;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage.Auth;
using Microsoft.WindowsAzure.Storage.Blob;
using Newtonsoft.Json;
using ZenlaNia.Azure;
using ZenlaNia.Azure.Storage;
using ZenlaNia.Garvetro.Licensing;
using ZenlaNia.Security.PasswordGenerator;

namespace ZenlaNia.Garvetro.Cloud;
public class GarvetroAzureUtils
{
    /// <summary>
    /// Gets a CloudBlockBlob reference in a temporary container with a generated file name.
    /// The block blob is NOT uploaded and should be uploaded later on.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>A CloudBlockBlob object for uploading a file.</returns>
    public static Task<CloudBlockBlob> GetTemporaryBlockBlobReferenceAsync(CancellationToken cancellationToken) => GetTemporaryBlockBlobReferenceAsync(WebKey.Generate(), cancellationToken);
    /// <summary>
    /// Gets a CloudBlockBlob reference in a temporary container with a custom name.
    /// The block blob is NOT uploaded and should be uploaded later on.
    /// </summary>
    /// <param name="blobName">The name of the BlockBlob.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>A CloudBlockBlob object for uploading a file.</returns>
    public static async Task<CloudBlockBlob> GetTemporaryBlockBlobReferenceAsync(string blobName, CancellationToken cancellationToken)
    {
        (var container, var token) = await CreateTemporaryContainerAsync(cancellationToken);
        // Only a local reference is built here; nothing exists in storage until the blob is
        // uploaded. A second request is made for every blob, so each blob gets its own container.
        return container.GetBlockBlobReference(blobName);
    }

    /// <summary>
    /// Every call asks the Garvetro API for a fresh container; the returned access carries the shared
    /// access signature that is the only credential used.
    /// </summary>
    public static async Task<(CloudBlobContainer container, AzureBlobAccess blobAccess)> CreateTemporaryContainerAsync(CancellationToken cancellationToken)
    {
        var response = await GarvetroAccount.WebApiClient.GetFromGarvetroApiAsync("getTemporaryContainer", cancellationToken, true);
        var uploadAccess = await response.Content.ReadAsAsync<AzureBlobAccess>();
        // The container is reached only through this signature, so operations are limited to what
        // the signature allows and stop working once it expires.
        var storageCredentials = new StorageCredentials(uploadAccess.SharedAccessSignature);
        var container = new CloudBlobContainer(uploadAccess.Uri, storageCredentials);

        return (container, uploadAccess);
    }
}
