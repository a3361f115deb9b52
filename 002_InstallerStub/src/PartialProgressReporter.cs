/*
 * Maps a child step's 0–100 progress onto a slice of a parent reporter's range, from the parent's
 * value at creation up to a given maximum, and passes messages straight through. Create must be
 * awaited to capture that start value, because the constructor is private.
 */
using System;
using System.Threading.Tasks;

namespace InstallerStub
{
    public class PartialProgressReporter : IProgressReporter
    {
        private readonly IProgressReporter _parentProgressReporter;
        private readonly double _parentStartProgress;
        private readonly double _parentMaxProgress;
        private double _progress;


        private PartialProgressReporter(IProgressReporter progressReporter, double parentStartProgress,
            double maxProgress)
        {
            _parentProgressReporter = progressReporter;
            _parentStartProgress = parentStartProgress;
            _parentMaxProgress = maxProgress;
        }

        /// <summary>
        /// Returns the child's own 0–100 value, not the mapped parent value.
        /// </summary>
        public Task<double> GetCurrentProgress()
        {
            return Task.FromResult(_progress);
        }

        public async Task SetProgress(double progress)
        {
            // Progress never goes backwards and is capped at 100; after 50, a call with 30 keeps
            // 50.
            _progress = Math.Min(100, Math.Max(_progress, progress));
            // With the parent at 20 when created and a maximum of 60, a child value of 50 maps to
            // 20 + 40 × 50 / 100 = 40.
            var actualProgress = _parentStartProgress + (_parentMaxProgress - _parentStartProgress) * _progress / 100;
            await _parentProgressReporter.SetProgress(actualProgress);
        }

        public async Task SetMessage(string message)
        {
            await _parentProgressReporter.SetMessage(message);
        }

        public static async Task<PartialProgressReporter> Create(IProgressReporter progressReporter, double maxProgress)
        {
            var parentStartProgress = await progressReporter.GetCurrentProgress();
            return new PartialProgressReporter(progressReporter, parentStartProgress, maxProgress);
        }
    }
}
