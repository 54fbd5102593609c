/*
 * Subscribes to distributed KRecordEto events on the ABP event bus and passes each payload
 * unchanged to the injected KRecordEventAppService's DoAsync; ABP creates a new handler for each
 * resolution.
 */
using System;
using System.Threading.Tasks;
using Zalvotia.Ics.TestRoom.Records.Etos;
using Microsoft.Extensions.Logging;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Uow;

namespace Zalvotia.Ics.TestRoomGalsario.EventHandlers
{
    /// <summary>
    /// Receives distributed cement press (K) record events and passes each one to the record service.
    /// </summary>
    public class KRecordEtoDistributedEventHandler :
        IDistributedEventHandler<KRecordEto>,
        ITransientDependency
    {
        private readonly KRecordEventAppService Service;

        public KRecordEtoDistributedEventHandler(KRecordEventAppService service)
        {
            Service = service;
        }

        /// <summary>
        /// Runs the service call inside a transactional unit of work, so its database changes are
        /// committed together when the handler completes.
        /// </summary>
        [UnitOfWork(true)]
        public virtual async Task HandleEventAsync(KRecordEto eventData)
        {
            await Service.DoAsync(eventData);
        }
    }
}
