namespace System.IO
{
	/// <summary>
	/// A stream over another stream that reports, while it is written to or read from, the percentage of the expected
	/// length that has passed. The expected length is set with <see cref="SetLength"/>; without it nothing is reported.
	/// </summary>
	public class ProgressStream : Stream
	{
		readonly Stream _inner;
		readonly IProgress<int> _progress;
		long _expectedLength = -1;
		long _transferred;
		int _lastPercentage = -1;

		public ProgressStream(Stream inner, IProgress<int> progress)
		{
			_inner = inner ?? throw new ArgumentNullException(nameof(inner));
			_progress = progress;
		}

		/// <summary>The stream that this one passes the bytes to and from.</summary>
		public Stream ParentStream => _inner;

		/// <summary>Sets the expected number of bytes that the percentages refer to; the inner stream is left as it is.</summary>
		public override void SetLength(long value)
		{
			_expectedLength = value;
		}

		void Advance(int count)
		{
			if (count <= 0) return;
			_transferred += count;
			if (_expectedLength <= 0 || _progress == null) return;
			var percentage = (int)Math.Min(100, _transferred * 100 / _expectedLength);
			if (percentage != _lastPercentage)
			{
				_lastPercentage = percentage;
				_progress.Report(percentage);
			}
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			_inner.Write(buffer, offset, count);
			Advance(count);
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			var read = _inner.Read(buffer, offset, count);
			Advance(read);
			return read;
		}

		public override bool CanRead => _inner.CanRead;
		public override bool CanSeek => _inner.CanSeek;
		public override bool CanWrite => _inner.CanWrite;
		public override long Length => _expectedLength >= 0 ? _expectedLength : _inner.Length;
		public override long Position { get => _inner.Position; set => _inner.Position = value; }
		public override void Flush() => _inner.Flush();
		public override long Seek(long offset, SeekOrigin origin) => _inner.Seek(offset, origin);

		protected override void Dispose(bool disposing)
		{
			if (disposing) _inner.Dispose();
			base.Dispose(disposing);
		}
	}
}
