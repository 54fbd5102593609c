/*
 * Receives distributed WRecordEto events and passes each one unchanged to
 * WRecordEventAppService.DoAsync. The transactional unit-of-work attributes on the class and the
 * method make everything that call writes commit or roll back together.
 */
using Zalvotia.Ics.TestRoom.Records.Etos;
using System;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Uow;

namespace Zalvotia.Ics.TestRoomGalsario.EventHandlers
{
    [UnitOfWork(isTransactional: true)]
    public class WRecordEtoDistributedEventHandler
         : IDistributedEventHandler<WRecordEto>
         , ITransientDependency
    {
        private readonly WRecordEventAppService Service;

        public WRecordEtoDistributedEventHandler(WRecordEventAppService service)
        {
            Service = service;
        }

        [UnitOfWork(isTransactional: true)]
        public virtual async Task HandleEventAsync(WRecordEto eventData)
        {
            await Service.DoAsync(eventData);
        }
    }
}
