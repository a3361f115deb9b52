/*
 * Wraps a parent progress reporter and sends it a smoothly rising estimate every 500 ms, while
 * real progress arrives in coarse steps. Start launches the background loop. SetProgress only
 * records the real value, which the loop uses to catch up. Complete stops the loop and steps the
 * estimate quickly to 100. The semaphore guards the two progress fields shared by callers and the
 * loop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace InstallerStub;

public sealed class FakeProgressReporter : IProgressReporter, IDisposable
{
    private readonly IProgressReporter _parentProgressReporter;
    private readonly SemaphoreSlim _semaphore;
    private readonly CancellationTokenSource _cancellationTokenSource;
    private Task? _task;
    /// <summary>
    /// This is the value shown to the parent, and only the loop and Complete change it.
    /// </summary>
    private double _fakeProgress;
    private double _realProgress;
    private static readonly TimeSpan Delay = TimeSpan.FromMilliseconds(500);
    
    public FakeProgressReporter(IProgressReporter parentProgressReporter)
    {
        _parentProgressReporter = parentProgressReporter;
        _semaphore = new SemaphoreSlim(1, 1);
        _cancellationTokenSource = new CancellationTokenSource();
    }

    public async Task<double> GetCurrentProgress()
    {
        await _semaphore.WaitAsync();
        try
        {
            return _fakeProgress;
        }
        finally
        {
            _semaphore.Release();
        }
    }

    public async Task SetMessage(string message)
    {
        await _parentProgressReporter.SetMessage(message);
    }

    public async Task SetProgress(double progress)
    {
        await _semaphore.WaitAsync();
        try
        {
            _realProgress = progress;
        }
        finally
        {
            _semaphore.Release();
        }
    }

    public void Start()
    {
        _task = FakeProgress(_cancellationTokenSource.Token);
    }

    /// <summary>
    /// Start must have run first, since this awaits the loop's task. Example: at 60 the increment
    /// is max(5, 4) = 5, so the parent sees 65, 70 … 95 at 100 ms intervals, then 100.
    /// </summary>
    public async Task Complete()
    {
        _cancellationTokenSource.Cancel();
        await _task!;
        
        // fast forward fake progress
        var increment = Math.Max(5, (100 - _fakeProgress) / 10);
        while (_fakeProgress + increment < 100)
        {
            await Task.Delay(100);
            _fakeProgress += increment;
            await _parentProgressReporter.SetProgress(_fakeProgress);
        }

        await _parentProgressReporter.SetProgress(100);
    }
    
    private async Task FakeProgress(CancellationToken cancellationToken)
    {
        try
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                await Task.Delay(Delay, _cancellationTokenSource.Token);

                await _semaphore.WaitAsync(cancellationToken);
                double d;
                try
                {
                    // From 70 up the estimate first gets a band step: +1, +0.5, or +0.25 capped at
                    // 99 from 90. The catch-up or general step below follows. For example, fake 85
                    // with real 40 becomes 85.5, then 85.5 + min(1, 14.5/20) = 86.225.
                    if (_fakeProgress >= 90)
                          _fakeProgress = Math.Min(99, _fakeProgress + 0.25);
                    else if (_fakeProgress >= 80)
                          _fakeProgress +=  0.5;
                    else if (_fakeProgress >= 70)
                          _fakeProgress += 1;

                    // if faking is behind real progress, update faster 
                    if (_fakeProgress < _realProgress)
                    {
                        // Catching up halves the gap each tick: fake 0 and real 40 give 20, then
                        // 30, then 35. Otherwise the step min(1, (100 − fake)/20) shrinks below 1
                        // past 80, so the estimate creeps toward 100.
                        _fakeProgress = (_fakeProgress + _realProgress) / 2;
                    }
                    else
                    {
                        // if faking is above 80%, faking gets slower
                        _fakeProgress += Math.Min(1, (100 - _fakeProgress) / 20);
                    }

                    d = _fakeProgress;
                }
                finally
                {
                    _semaphore.Release();
                }

                await _parentProgressReporter.SetProgress(d);
            }
        }
        catch (OperationCanceledException)
        {
        }
    }

    public void Dispose()
    {
        _cancellationTokenSource.Cancel();
        _cancellationTokenSource.Dispose();
    }
}
