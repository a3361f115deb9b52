/*
 * Wraps a stream for writing only: every write goes to the inner stream first, then the running
 * byte count is reported as a percentage of an expected length. Reads, seeking and resizing throw
 * NotSupportedException.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace InstallerStub;

/// <summary>
/// Writes through to the inner stream and reports the bytes written so far against the expected
/// length as progress from 0 to 100.
/// </summary>
public sealed class ProgressStream : Stream
{
    private readonly Stream _innerStream;
    private readonly long _length;
    private readonly IProgressReporter _progressReporter;
    private long _written;

    public ProgressStream(Stream innerStream, long length, IProgressReporter progressReporter)
    {
        _innerStream = innerStream;
        _length = length;
        _progressReporter = progressReporter;
    }

    public override bool CanRead => false;
    public override bool CanSeek => false;
    public override bool CanWrite => true;
    /// <summary>
    /// Length is the number of bytes written so far, not the expected total held in _length.
    /// </summary>
    public override long Length => _written;

    public override long Position
    {
        get => _written;
        set => throw new NotSupportedException();
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        _innerStream.Write(buffer, offset, count);
        // The synchronous path blocks on the reporter's task, so progress is already set when
        // Write returns.
        ReportWritten(count).GetAwaiter().GetResult();
    }

    public override async ValueTask WriteAsync(ReadOnlyMemory<byte> buffer, CancellationToken cancellationToken = default)
    {
        await _innerStream.WriteAsync(buffer, cancellationToken);
        await ReportWritten(buffer.Length);
    }

    public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
    {
        // The array overload goes through the memory overload, so bytes are counted in one place.
        return WriteAsync(buffer.AsMemory(offset, count), cancellationToken).AsTask();
    }

    private Task ReportWritten(int count)
    {
        _written += count;
        // For example, with _length 200 and _written 50 this reports 25. Writing 250 of 200 bytes
        // is capped at 100, and a _length of 0 or less reports 100 rather than dividing by zero.
        return _progressReporter.SetProgress(_length > 0 ? Math.Min(100, _written * 100d / _length) : 100);
    }

    public override void Flush() => _innerStream.Flush();
    public override Task FlushAsync(CancellationToken cancellationToken) => _innerStream.FlushAsync(cancellationToken);
    public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
    public override void SetLength(long value) => throw new NotSupportedException();
}
