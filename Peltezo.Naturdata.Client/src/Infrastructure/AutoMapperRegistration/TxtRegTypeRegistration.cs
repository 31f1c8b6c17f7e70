/*
 * Registers the AutoMapper map from a RegDefinitionStructure to a text control view model. It
 * copies the multi and multi-line flags and sets IsRequired to the inverse of OptionalIndicator.
 */
using AutoMapper;
using Peltezo.Naturdata.Client.ViewModels;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Services;

namespace Peltezo.Naturdata.Client.Infrastructure.AutoMapperRegistration
{
    public class TxtRegTypeRegistration : IObjectMapperRegistration
    {
        public void Register()
        {
            // No ConstructUsing is given, so AutoMapper creates the target itself.
            Mapper.CreateMap<RegDefinitionStructure, RegTxtControlViewModel>()
                      .ForMember(d => d.IsMulti, 
                             o => o.MapFrom(s => s.MultiIndicator))
                      .ForMember(d => d.IsRequired, 
                             o => o.MapFrom(s => !s.OptionalIndicator))
                      .ForMember(d => d.IsMultiLine, 
                             o => o.MapFrom(s => s.IsMultiLine));
        }
    }
}
