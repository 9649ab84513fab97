using System;

namespace Garbenia.EAC.Utilities.Diagnostics
{
    // SKELETON: to be written (issue 3).
    public class PerformanceCounterMetricReporter
    {
        public void SetupDefaultCategoryAndCounters()
        {
            throw new NotImplementedException();
        }

        public void DeleteDefaultCategory()
        {
            throw new NotImplementedException();
        }
    }
}
