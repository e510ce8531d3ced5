/*
 * Relays changes to one work parameter, raised by the work parameters repository, as data-change
 * notifications. The constructor subscribes to the repository's WorkParametersChanged event. The
 * handler raises DataChanged only for ContractorDataVerificationSource, and Dispose unsubscribes
 * so later repository changes are no longer relayed.
 */
namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    using Sage.PL.Common.Metadata.API.Events;
    using Sage.PL.Common.Metadata.API.Services;
    using Sage.PL.FK.Api.Interfaces.Repositories;
    using System.Collections.Generic;

    public class WorkParametersNotificationServicePlugin : IDataNotificationsServicePlugin, System.IDisposable
    {
        private readonly IWorkParametersRepository workParametersRepository;

        private bool disposedValue;

        public event DataNotificationHandler DataChanged;

        /// <summary>
        /// Each access builds a new one-element array; adding or removing through IList throws,
        /// since arrays have a fixed size.
        /// </summary>
        public static IList<string> DataNames => new[] {
            "WorkParameter"
        };

        public WorkParametersNotificationServicePlugin(IWorkParametersRepository workParametersRepository)
        {
            this.workParametersRepository = workParametersRepository;
            this.workParametersRepository.WorkParametersChanged += WorkParametersRepository_WorkParametersChanged;
        }

        private void WorkParametersRepository_WorkParametersChanged(object sender, Interfaces.Repositories.WorkParametersChangedEventArgs eventArgs)
        {
            if (eventArgs.ParameterName == "ContractorDataVerificationSource")
            {
                var relatedDataName = "Contractor";

                // Nothing is raised when no handler is attached. Otherwise one ItemModified
                // notification for WorkParameter goes out, with RelatedDataName DataXPath and
                // RelatedData holding the single value Contractor.
                DataChanged?.Invoke(new DataNotificationEventArgs
                {
                    DataName = "WorkParameter",
                    ChangeType = DataChangeType.ItemModified,
                    RelatedDataName = "DataXPath",
                    RelatedData = new[] { relatedDataName }
                });
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes every Dispose call after the first do nothing.
            if (!disposedValue)
            {
                // A call with disposing false only sets the flag and leaves the subscription in
                // place.
                if (disposing)
                {
                    workParametersRepository.WorkParametersChanged -= WorkParametersRepository_WorkParametersChanged;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            System.GC.SuppressFinalize(this);
        }
    }
}
