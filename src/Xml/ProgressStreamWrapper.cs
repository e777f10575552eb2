/*
 * Forwards every Stream member to the wrapped stream and counts the bytes moved by Read and Write.
 * After each call it sets the monitor's ProgressOfCurrentFile to the bytes counted divided by the
 * length. Seek and Position do not touch the counter, so the share reflects bytes transferred, not
 * the current position.
 */
using System;
using System.IO;

namespace CALBETO.Visual.Components.CPI.Xml
{
	/// <summary>
	/// Passes reads and writes through to the wrapped stream and tells the monitor which share
	/// of the stream has passed. The monitor may be null; disposing the wrapper disposes the stream.
	/// </summary>
	public class ProgressStreamWrapper : Stream
	{
		private readonly Stream _stream;
		private readonly ProgressMonitor _monitor;
		private long _bytesPassed;

		public ProgressStreamWrapper(Stream stream, ProgressMonitor monitor)
		{
			_stream = stream;
			_monitor = monitor;
		}

		public override bool CanRead { get { return _stream.CanRead; } }
		public override bool CanSeek { get { return _stream.CanSeek; } }
		public override bool CanWrite { get { return _stream.CanWrite; } }
		public override long Length { get { return _stream.Length; } }

		public override long Position
		{
			get { return _stream.Position; }
			set { _stream.Position = value; }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			// The count added is what Read returned, so a read at the end of the stream adds 0.
			int read = _stream.Read(buffer, offset, count);
			Passed(read);
			return read;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			_stream.Write(buffer, offset, count);
			Passed(count);
		}

		public override void Flush()
		{
			_stream.Flush();
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			return _stream.Seek(offset, origin);
		}

		public override void SetLength(long value)
		{
			_stream.SetLength(value);
		}

		private void Passed(int count)
		{
			_bytesPassed += count;
			if (_monitor == null)
				return;

			// The monitor's StreamLength wins when it is set, otherwise the stream's own length if
			// the stream can seek. With a length of 0 the share is not updated, which avoids
			// dividing by zero. For example, 2500 bytes passed of 10000 give 0.25.
			long length = _monitor.StreamLength ?? (_stream.CanSeek ? _stream.Length : 0);
			if (length > 0)
			{
				_monitor.Progress.ProgressOfCurrentFile = (double)_bytesPassed / length;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_stream.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
