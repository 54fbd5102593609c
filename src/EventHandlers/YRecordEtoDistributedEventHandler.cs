/*
 * Receives Y record events from the distributed event bus and passes each one unchanged to
 * YRecordEventAppService.DoAsync inside a unit of work, so the service does all the work.
 */
using System;
using Zalvotia.Ics.TestRoom.Clients;
using Zalvotia.Ics.TestRoom.Records.Etos;
using Zalvotia.Ics.TestRoom.Rules;
using Zalvotia.Ics.TestRoomGalsario.Enums;
using Zalvotia.Ics.TestRoomGalsario.Records;
using Zalvotia.Ics.TestRoomGalsario.Records.Dtos;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Uow;
using Volo.Abp.Guids;

namespace Zalvotia.Ics.TestRoomGalsario.EventHandlers;

[UnitOfWork]
public class YRecordEtoDistributedEventHandler : IDistributedEventHandler<YRecordEto>
    , ITransientDependency
{
    private readonly YRecordEventAppService Service;

    public YRecordEtoDistributedEventHandler(YRecordEventAppService service)
    {
        Service = service;
    }

    [UnitOfWork]
    public async Task HandleEventAsync(YRecordEto eventData)
    {
        // Any exception from the service is not caught here and goes back to the event bus.
        await Service.DoAsync(eventData);
    }
}
