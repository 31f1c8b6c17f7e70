/*
 * Registers two AutoMapper maps that turn a RegDefinitionStructure into code-selection control
 * view models, one for general code lists and one for yes/no codes. Each target is resolved from
 * the Windsor container rather than created directly. Its flags and name are then copied, the
 * selected code is left unset, and the textual default value is parsed into a default code.
 * ApplyDefaultValues runs on the view model only after the members are filled, so it sees the
 * mapped values. Register must be called before any Mapper.Map to these types.
 */
using System;
using AutoMapper;
using Castle.MicroKernel;
using Castle.Windsor;
using Peltezo.Naturdata.Client.ViewModels;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Services;

namespace Peltezo.Naturdata.Client.Infrastructure.AutoMapperRegistration
{
    public class CodeRegTypeRegistration : IObjectMapperRegistration
    {
        /// <summary>
        /// Kept so that each mapping resolves a fresh view model from the container at map time,
        /// not at registration time.
        /// </summary>
        private readonly IWindsorContainer _container;

        public CodeRegTypeRegistration(IWindsorContainer container)
        {
            if (container == null) throw new ArgumentNullException("container");
            _container = container;
        }

        public void Register()
        {
            // IsRequired is the inverse of OptionalIndicator. DefaultSelectedCode falls back to 0
            // when DefaultVal is null or not an integer, so "12" gives 12 and "x" gives 0.
            Mapper.CreateMap<RegDefinitionStructure, RegCodeControlViewModel>()
                .ConstructUsing((RegDefinitionStructure s) => _container.Resolve<RegCodeControlViewModel>())
                      .ForMember(d => d.SelectedCode, 
                             o => o.Ignore())
                      .ForMember(d => d.IsMulti, 
                             o => o.MapFrom(s => s.MultiIndicator))
                      .ForMember(d => d.IsRequired, 
                             o => o.MapFrom(s => !s.OptionalIndicator))
                      .ForMember(d => d.Name, 
                             o => o.MapFrom(s => s.Name))
                      .ForMember(d => d.ShowAsCheckbox, 
                             o => o.MapFrom(s => s.ShowAsCheckbox))
                      .ForMember(d => d.DefaultSelectedCode, 
                             o => o.ResolveUsing(s =>
                                 {
                                     int vbvid;
                                     if(!int.TryParse(s.DefaultVal,out vbvid))
                                         vbvid = 0;
                                     return vbvid;
                                 }))
                      .AfterMap((s, d) => d.ApplyDefaultValues());



            // Same rules as the map above, except that Codes is ignored as well, so the mapper
            // leaves whatever the resolved view model already holds.
            Mapper.CreateMap<RegDefinitionStructure, RegCodeYesNoControlViewModel>()
                .ConstructUsing((RegDefinitionStructure s) => _container.Resolve<RegCodeYesNoControlViewModel>())
                      .ForMember(d => d.SelectedCode, 
                             o => o.Ignore())
                      .ForMember(d => d.IsMulti, 
                             o => o.MapFrom(s => s.MultiIndicator))
                      .ForMember(d => d.IsRequired, 
                             o => o.MapFrom(s => !s.OptionalIndicator))
                      .ForMember(d => d.Name, 
                             o => o.MapFrom(s => s.Name))
                      .ForMember(d => d.Codes, 
                             o => o.Ignore())
                      .ForMember(d => d.DefaultSelectedCode, 
                             o => o.ResolveUsing(s =>
                             {
                                 int vbvid;
                                 if (!int.TryParse(s.DefaultVal, out vbvid))
                                     vbvid = 0;
                                 return vbvid;
                             }))
                      .AfterMap((s, d) => d.ApplyDefaultValues());
        }
    }
}
