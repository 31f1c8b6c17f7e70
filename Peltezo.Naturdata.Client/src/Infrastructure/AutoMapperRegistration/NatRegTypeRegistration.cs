/*
 * Registers the AutoMapper map from a RegDefinitionStructure to the nature-type control view
 * model, which is built with the repository passed to the constructor. Plain members are copied,
 * and the required and percentage-visibility flags are the inverses of their indicator flags. An
 * after-map step then parses DefaultVal as a code, optionally followed by a percentage separated
 * by a semicolon or comma. When percentages are hidden, the default percentage is forced to -1.
 */
using System;
using AutoMapper;
using Peltezo.Naturdata.Client.ViewModels;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Services;

namespace Peltezo.Naturdata.Client.Infrastructure.AutoMapperRegistration
{
    public class NatRegTypeRegistration : IObjectMapperRegistration
    {
        private readonly INatureTypeRepository _repository;

        public NatRegTypeRegistration(INatureTypeRepository repository)
        {
            if (repository == null) throw new ArgumentNullException("repository"); 
            _repository = repository;
        }

        public void Register()
        {
            Mapper.CreateMap<RegDefinitionStructure, RegNatTypeControlViewModel>()
                .ConstructUsing((RegDefinitionStructure s) => new RegNatTypeControlViewModel(_repository))
                      .ForMember(d => d.IsMulti, 
                             o => o.MapFrom(s => s.MultiIndicator))
                      .ForMember(d => d.IsRequired, 
                             o => o.MapFrom(s => !s.OptionalIndicator))
                      .ForMember(d => d.ShowPercentage, 
                             o => o.MapFrom(s => !s.HidePctShareIndicator))
                      .ForMember(d => d.VBVID, 
                             o => o.MapFrom(x=> x.VBVID))
                      .ForMember(d => d.NatureTypeListCode, o => o.MapFrom(s => s.CodeList))
                      .AfterMap((def, ctrl) =>
                                {
                                    // AfterMap runs once the members are mapped, so
                                    // ctrl.ShowPercentage already reflects HidePctShareIndicator
                                    // here. A blank default leaves DefaultSelectedCode unchanged.
                                    if(string.IsNullOrWhiteSpace(def.DefaultVal))
                                    {
                                        if (!ctrl.ShowPercentage) ctrl.DefaultPercentage = -1;
                                        return;
                                    }

                                    var split = def.DefaultVal.Split(new[] {";", ","}, 
                                                           StringSplitOptions.None);

                                    if(split.Length==0)
                                    {
                                        if(!ctrl.ShowPercentage) ctrl.DefaultPercentage = -1;
                                        return;
                                    }
                                    int code;
                                    // A non-numeric first part gives code 0.
                                    if(!int.TryParse(split[0], out code)) code=0;
                                    ctrl.DefaultSelectedCode = code;

                                    // Only exactly two parts set a percentage. "5;40" gives code 5
                                    // and 40, and "5;" gives code 5 and 100 because the empty part
                                    // fails to parse. "5" or "5;40;1" leave DefaultPercentage as
                                    // it was.
                                    if (split.Length == 2)
                                    {
                                        int pct;
                                        if (!int.TryParse(split[1], out pct)) pct = 100;
                                        ctrl.DefaultPercentage = pct;
                                    }
                                    // Applied last so that a hidden percentage always ends as -1,
                                    // whatever was parsed.
                                    if (!ctrl.ShowPercentage) ctrl.DefaultPercentage = -1;
                                });
        }
    }
}
