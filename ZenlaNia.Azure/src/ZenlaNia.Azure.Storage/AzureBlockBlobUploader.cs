using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage.Blob;

namespace ZenlaNia.Azure.Storage
{
    /// <summary>
    /// Uploads a stream into a block blob in blocks of 4 MB, then commits the block list, reporting
    /// the percentage sent after each block when the stream's length is known.
    /// </summary>
    public class AzureBlockBlobUploader
    {
        private const int BlockSize = 4 * 1024 * 1024;

        private readonly CloudBlockBlob _blob;
        private readonly IProgress<int> _progress;

        public AzureBlockBlobUploader(CloudBlockBlob blob, IProgress<int> progress = null)
        {
            _blob = blob ?? throw new ArgumentNullException(nameof(blob));
            _progress = progress;
        }

        /// <summary>
        /// Uploads from the stream's current position to its end. Nothing is committed if the
        /// upload fails or is cancelled.
        /// </summary>
        public async Task ExecuteAsync(Stream source, CancellationToken cancellationToken)
        {
            var total = source.CanSeek ? source.Length - source.Position : 0;
            var sent = 0L;
            var blockIds = new List<string>();
            var buffer = new byte[BlockSize];

            int read;
            while ((read = await FillAsync(source, buffer, cancellationToken)) > 0)
            {
                // Block ids must all have the same length within a blob.
                var blockId = Convert.ToBase64String(BitConverter.GetBytes(blockIds.Count));

                using (var block = new MemoryStream(buffer, 0, read, false))
                    await _blob.PutBlockAsync(blockId, block, null, null, null, null, cancellationToken);

                blockIds.Add(blockId);
                sent += read;

                if (total > 0)
                    _progress?.Report((int)(sent * 100 / total));
            }

            await _blob.PutBlockListAsync(blockIds, null, null, null, cancellationToken);
            _progress?.Report(100);
        }

        private static async Task<int> FillAsync(Stream source, byte[] buffer, CancellationToken cancellationToken)
        {
            var filled = 0;
            int read;
            while (filled < buffer.Length && (read = await source.ReadAsync(buffer, filled, buffer.Length - filled, cancellationToken)) > 0)
                filled += read;
            return filled;
        }
    }
}
