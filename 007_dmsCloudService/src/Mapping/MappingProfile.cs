/*
 * AutoMapper profile, built once by ConfigureMapping, that declares the conversions between
 * database entities, cloud API responses, requests and service responses. Unconfigured members are
 * copied by matching names. The explicit rules rename job start and stop times, invert IsLive into
 * IsDisabled, and fill Identifier from StandardIdentifier. Same-type maps such as ExportSettings
 * to ExportSettings let the mapper produce copies of those objects.
 */
using AutoMapper;
using System.Collections.Generic;
using dmsCloudService.Services.Monitors;
using dmsCloudService.DbLayer.Entities;
using dmsCloudService.Services.Responses;
using dmsCloudService.ApiClient.Responses;
using dmsCloudService.Services.Requests;
using dmsCloudService.Services.Settings;

namespace dmsCloudService.Mapping
{
    public class MappingProfile : Profile
    {
        #region Constructors

        public MappingProfile()
        {
            CreateMap<Job, JobResponse>()
                .ForMember(x => x.StartTime, y => y.MapFrom(z => z.StartDateTime))
                .ForMember(x => x.StopTime, y => y.MapFrom(z => z.StopDateTime))
                .ForMember(x => x.IsDisabled, y => y.MapFrom(z => !z.IsLive));
            CreateMap<Unit, UnitResponse>();
            CreateMap<Channel, ChannelResponse>();
            CreateMap<Channel, ExportChannelResponse>();
            CreateMap<CloudChannelResponse, Channel>();

            // An element map of the same type, used to copy export channel lists.
            CreateMap<ExportChannel, ExportChannel>();

            CreateMap<ChannelResponse, ChannelResponse>();

            CreateMap<SelectChannelsRequest, ExportUnitSettings>();
            CreateMap<ExportSettings, ExportSettings>();
            CreateMap<SelectChannelsRequest, SelectChannelsResponse>();

            CreateMap<ExportJobResponse, ExportJobResponseShort>();

            // Both job shapes feed ImportJobResponse, taking Identifier from StandardIdentifier;
            // their other members match by name.
            CreateMap<ShortJobResponse, ImportJobResponse>()
                .ForMember(x => x.Identifier, y => y.MapFrom(z => z.StandardIdentifier));

            CreateMap<CloudJobResponse, ImportJobResponse>()
                .ForMember(x => x.Identifier, y => y.MapFrom(z => z.StandardIdentifier));
        }

        #endregion
    }
}
