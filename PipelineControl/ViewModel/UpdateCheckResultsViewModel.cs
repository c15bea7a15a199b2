/*
 * Turns one update-check result into a dialog message and caption. The constructor classes the
 * result as failed, up to date or out of date. Message and Caption then pick their text in that
 * order of priority.
 */
using Obratia.Soa.Application.Pipeline.Pipeline;
using System;
using Obratia.Soa.Application.Pipeline.Properties;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public class UpdateCheckResultsViewModel : BaseViewModel
    {
        public UpdateCheckResultsViewModel(UpdateCheckResult updateCheckResult)
        {
            if (updateCheckResult == null)
            {
                throw new ArgumentNullException("updateCheckResult");
            }

            this.updateCheckResult = updateCheckResult;

            // When the check reported an error, upToDate stays false; Message and Caption test
            // Error first, so it is not read then. A current version equal to or above the latest
            // counts as up to date.
            if (this.updateCheckResult.Error == null)
            {
                // compare the current version against the latest one
                upToDate = this.updateCheckResult.CurrentVersion >=
                    this.updateCheckResult.LatestVersion;
            }
        }

        /// <summary>
        /// Message to display for the result of the update check
        /// </summary>
        public string Message
        {
            get
            {
                if (updateCheckResult.Error != null)
                {
                    return updateCheckResult.Error.Message;
                }

                if (upToDate)
                {
                    return Resources.UpdateCheckUpToDateMessage;
                }

                // Out of date: the result's own message is shown.
                return updateCheckResult.Message;
            }
        }

        /// <summary>
        /// Caption to display for the result of the update check
        /// </summary>
        public string Caption
        {
            get
            {
                if (updateCheckResult.Error != null)
                {
                    return Resources.UpdateCheckFailedCaption;
                }

                if (upToDate)
                {
                    return Resources.UpdateCheckUpToDateCaption;
                }

                return Resources.UpdateCheckOutOfDateCaption;
            }
        }

        private UpdateCheckResult updateCheckResult;
        private bool upToDate;
    }
}
