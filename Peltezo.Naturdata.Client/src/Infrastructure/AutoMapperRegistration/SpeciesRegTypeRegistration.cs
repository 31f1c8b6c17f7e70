/*
 * Registers AutoMapper maps from registration definitions to three registration control view
 * models through the static Mapper, so Register must run before any of these maps is used. Map<T>
 * holds the shared settings. The two old-species maps add frequency members and call
 * ApplyDefaultValues after all members are mapped.
 */
using System;
using AutoMapper;
using Peltezo.Naturdata.Client.ViewModels;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Services;

namespace Peltezo.Naturdata.Client.Infrastructure.AutoMapperRegistration
{
    public class SpeciesRegTypeRegistration : IObjectMapperRegistration
    {
        public void Register()
        {
            Map<Reg16PointControlViewModel>();
            // IsFrequencyNumberVisible becomes false when IsFrequency is null.
            Map<RegSingleOldSpeciesControlViewModel>()
                      .ForMember(d => d.FrequencyCodeListCode, o => o.MapFrom(s => s.SpeciesFrequencyListCode))
                      .ForMember(d => d.IsFrequencyNumberVisible, o => o.MapFrom(s => s.IsFrequency.GetValueOrDefault()))
                      .AfterMap((s, d) => d.ApplyDefaultValues());
            Map<RegOldSpeciesControlViewModel>()
                      .ForMember(d => d.FrequencyCodeListCode, o => o.MapFrom(s => s.SpeciesFrequencyListCode))
                      .ForMember(d => d.IsFrequencyNumberVisible, o => o.MapFrom(s => s.IsFrequency.GetValueOrDefault()))
                      .AfterMap((s, d) => d.ApplyDefaultValues());
        }

        private static IMappingExpression<RegDefinitionStructure, T> Map<T>() where T : RegControlViewModelBase
        {
            // The true flag lets Activator use a non-public parameterless constructor of the view
            // model.
            return Mapper.CreateMap<RegDefinitionStructure, T>()
                .ConstructUsing((RegDefinitionStructure s) => (T)Activator.CreateInstance(typeof(T), true))
                      .ForMember(d => d.IsMulti,
                             o => o.MapFrom(s => s.MultiIndicator))
                      .ForMember(d => d.IsRequired,
                             o => o.MapFrom(s => !s.OptionalIndicator))
                      .ForMember(d => d.DefaultSelectedCode,
                             o => o.ResolveUsing(s =>
                             {
                                 int code;
                                 // A DefaultVal that is not an integer, such as null or "A", gives
                                 // 0, while "12" gives 12.
                                 if (!int.TryParse(s.DefaultVal, out code))
                                     code = 0;
                                 return code;
                             }));
        }
    }
}
