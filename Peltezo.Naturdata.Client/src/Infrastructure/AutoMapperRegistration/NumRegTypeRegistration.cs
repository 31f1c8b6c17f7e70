/*
 * Registers the AutoMapper map from a RegDefinitionStructure to a numeric control view model,
 * created with its parameterless constructor. The map copies the unit name, multi flag and measure
 * limits, and sets a required flag that is the inverse of OptionalIndicator.
 */
using AutoMapper;
using Peltezo.Naturdata.Client.ViewModels;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Services;

namespace Peltezo.Naturdata.Client.Infrastructure.AutoMapperRegistration
{
    public class NumRegTypeRegistration : IObjectMapperRegistration
    {
        public void Register()
        {
            // Until Register has run, AutoMapper has no map for this pair of types.
            Mapper.CreateMap<RegDefinitionStructure, RegNumControlViewModel>()
                .ConstructUsing((RegDefinitionStructure s) => new RegNumControlViewModel())
                      .ForMember(d => d.UnitName, 
                             o => o.MapFrom(s => s.Unit))
                      .ForMember(d => d.IsMulti, 
                             o => o.MapFrom(s => s.MultiIndicator))
                      .ForMember(d => d.IsRequired, 
                             o => o.MapFrom(s => !s.OptionalIndicator))
                      .ForMember(d => d.Min, 
                             o => o.MapFrom(s => s.MinMeasure))
                      .ForMember(d => d.Max, 
                             o => o.MapFrom(s => s.MaxMeasure));
        }
    }
}
