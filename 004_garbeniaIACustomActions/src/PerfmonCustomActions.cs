/*
 * Custom actions that add or delete the default performance counter category through
 * PerformanceCounterMetricReporter. Unlike the other actions, they use the raw Session. They write
 * an exception to the installer log with session.Log and return Failure instead of rethrowing.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;
using Garbenia.EAC.Utilities.Diagnostics;

namespace garbenia.IA.CustomActions
{   
    public class PerfmonCustomActions
    {
        [CustomAction]
        public static ActionResult AddPerformanceCategories(Session session)
        {
            try
            {
                // Each action creates a new reporter, so no state is shared between the add and
                // delete actions.
                var reporter = new PerformanceCounterMetricReporter();
                reporter.SetupDefaultCategoryAndCounters();
                return ActionResult.Success;
            }
            catch (Exception ex)
            {
                session.Log(ex.ToString());
                return ActionResult.Failure;
            }
        }
        [CustomAction]
        public static ActionResult DeletePerformanceCategories(Session session)
        {
            try
            {
                var reporter = new PerformanceCounterMetricReporter();
                reporter.DeleteDefaultCategory();
                return ActionResult.Success;
            }
            catch (Exception ex)
            {
                // Logging to the session and returning Failure reports the error to the installer
                // without the exception leaving the method.
                session.Log(ex.ToString());
                return ActionResult.Failure;
            }
        }
    }
}
