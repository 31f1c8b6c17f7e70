/*
 * Turns registration definitions into control view models and fills them from a sub-activity's
 * saved data. Build picks the view model type from the definition's reg type, code list, pinpoint
 * and multi flags, mostly through AutoMapper. The extension methods each return the same model, so
 * callers chain them: Editable, naming, visibility and area settings, then WithData. Order matters
 * because WithData copies the model's current IsEditable onto each child it creates. Species
 * lookups in WithData and the view helpers go through repositories resolved once from the shared
 * container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.ViewModels;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.Client.Builders
{
    public static class SubActivityRegBuilder
    {
        /// <summary>
        /// Static initializers run when the class is first touched, so the container must be set up
        /// before any member of this class is used.
        /// </summary>
        private static readonly Castle.Windsor.IWindsorContainer Container = Peltezo.Naturdata.Client.Infrastructure.IoC.Container.Current;

        /// <summary>
        /// Resolved once and shared by every call; WithData, ToView and ToOldSpeciesView all read
        /// species through this instance.
        /// </summary>
        private static readonly ISpeciesRepository SpeciesRepository = Container.Resolve<ISpeciesRepository>();
        private static readonly ICodeListRepository CodeRepository = Container.Resolve<ICodeListRepository>();
        
        /// <summary>
        /// Returns a new, empty control for one definition; data is filled later by WithData. Group
        /// definitions give null, so callers must handle a missing control, and any reg type not
        /// listed here throws.
        /// </summary>
        public static RegControlViewModelBase Build(RegDefinitionStructure regDef)
        {
            switch (regDef.RegTypeCode)
            {
                case RegType.Label:
                    {
                        // Labels are built by hand and carry only name, identifier and VBVID,
                        // unlike the other cases, which go through the AutoMapper maps.
                        return new RegLabelControlViewModel
                        {
                            Name = regDef.Name,
                            Identifier = regDef.Identifier,
                            VBVID = regDef.VBVID
                        };
                    }

                case RegType.Num:
                    {
                        return Mapper.Map<RegDefinitionStructure, RegNumControlViewModel>(regDef);
                    }

                case RegType.CodeList:
                    {
                        // A checkbox control is used only when both hold: the code list is one of
                        // the two yes/no lists and ShowAsCheckbox is set. Every other code list,
                        // or a yes/no list without the flag, falls through to the general code
                        // control.
                        if (regDef.CodeList == SpecialValues.YesNoCodeList1 ||
                            regDef.CodeList == SpecialValues.YesNoCodeList2)
                        {
                            if (regDef.ShowAsCheckbox)
                            {
                                return Mapper.Map<RegDefinitionStructure, RegCodeYesNoControlViewModel>(regDef);
                            }

                        }
                        return Mapper.Map<RegDefinitionStructure, RegCodeControlViewModel>(regDef);
                    }

                case RegType.Txt:
                    {
                        return Mapper.Map<RegDefinitionStructure, RegTxtControlViewModel>(regDef);
                    }

                case RegType.Species:
                    {
                        // Only an explicit true picks the 16-point control; a null or false
                        // IsPinpoint falls through to the multi check below.
                        if (regDef.IsPinpoint.HasValue)
                        {
                            if (regDef.IsPinpoint.Value)
                            {
                                return Mapper.Map<RegDefinitionStructure, Reg16PointControlViewModel>(regDef);
                            }
                        }

                        // MultiIndicator equal to false gives the single-species control; any
                        // other value gives the multi-species control.
                        if (regDef.MultiIndicator == false)
                        {
                            return Mapper.Map<RegDefinitionStructure, RegSingleOldSpeciesControlViewModel>(regDef);
                        }
                        else
                        {
                            return Mapper.Map<RegDefinitionStructure, RegOldSpeciesControlViewModel>(regDef);
                        }
                    }

                case RegType.Naturtype:
                    {
                        return Mapper.Map<RegDefinitionStructure, RegNatTypeControlViewModel>(regDef);
                    }

                case RegType.Group:
                    {
                        return null;
                    }
            }

            // Reached only when RegTypeCode matches none of the cases above, since each case
            // returns.
            throw new ArgumentOutOfRangeException();
        }


        /// <summary>
        /// Call before WithData: children created there take IsEditable from the model at that
        /// moment, so setting it afterwards leaves existing children unchanged.
        /// </summary>
        public static RegControlViewModelBase Editable(this RegControlViewModelBase model, bool editable)
        {
            model.IsEditable = editable;
            return model;
        }

        public static RegControlViewModelBase WithActivityName(this RegControlViewModelBase model, string activityName)
        {
            model.ActivityName = activityName;
            return model;
        }

        /// <summary>
        /// Stores the owning sub-activity's name, multi flag and unique id on the control, so the
        /// control carries them along with it.
        /// </summary>
        public static RegControlViewModelBase WithSubActivity(this RegControlViewModelBase model, string subActivityName, bool multiIndicator, Guid uniqueId)
        {
            model.SubActivityName = subActivityName;
            model.SubActivityMultiIndicator = multiIndicator;
            model.SubActivityUniqueId = uniqueId;
            return model;
        }

        public static RegControlViewModelBase ApplyVBVIDRule(this RegControlViewModelBase model)
        {
            // Visible only when VBVID is exactly 0; for example VBVID 3 hides the control and
            // VBVID 0 shows it.
            model.IsVisible = model.VBVID == 0;
            return model;
        }

        /// <summary>
        /// Only the multi-species control gets an area; a multi-indicator sub-activity maps to Sub,
        /// any other to Main. Other models pass through unchanged.
        /// </summary>
        public static RegControlViewModelBase DecideArea(this RegControlViewModelBase model, SubActivityDefinitionStructure definition)
        {
            if (model is RegOldSpeciesControlViewModel)
            {
                ((RegOldSpeciesControlViewModel)model).Area = definition.MultiIndicator
                    ? SpeciesArea.Sub
                    : SpeciesArea.Main;    
            }
            
            return model;
        }
        /// <summary>
        /// Sets IsHideSearchButton to true when the data holds at least one species registration
        /// for this control's identifier. It never sets it back to false, so an earlier true value
        /// stays.
        /// </summary>
        public static RegControlViewModelBase HideSearchButtonForSingleSpecies(this RegControlViewModelBase model, SubActivityStructure data)
        {

            if (model is RegSingleOldSpeciesControlViewModel)
            {
                if (data.SpeciesRegStructures.Where(x => x.RegDefinitionIdentifier == model.Identifier).ToList().Count > 0)
                {
                    ((RegSingleOldSpeciesControlViewModel)model).IsHideSearchButton = true;
                }
            }

            return model;
        }

        /// <summary>
        /// Each block below matches the model's type and reads only the registrations whose
        /// RegDefinitionIdentifier equals the model's Identifier. Registrations for other
        /// definitions are ignored. A model that matches no block comes back unchanged.
        /// </summary>
        public static RegControlViewModelBase WithData(this RegControlViewModelBase model, SubActivityStructure data)
        {
            if (model is RegNumControlViewModel)
            {
                var num = (RegNumControlViewModel)model;
                var nums = data.NumRegStructures
                    .Where(x => x.RegDefinitionIdentifier == model.Identifier)
                    .Select(s =>
                    {
                        // Each saved number becomes a child made by the control itself, then gets
                        // the stored value and the model's current edit flag.
                        var oneNum = (OneNumControlViewModel)num.CreateChild();
                        oneNum.Value = s.Value;
                        oneNum.IsEditable = model.IsEditable;
                        return oneNum;
                    }).ToList();

                // Children are replaced only when at least one value was found; with no saved
                // numbers the control keeps the children it already had.
                if (nums.Count > 0)
                    num.Children = new System.Collections.ObjectModel.ObservableCollection<RegControlViewModelBase>(
                        nums);
            }

            if (model is RegCodeYesNoControlViewModel)
            {
                var coderegs = data.CodeRegStructures
                    .Where(x => x.RegDefinitionIdentifier == model.Identifier)
                    .ToList();
                // Only the first matching registration is used; with none, code 0 is passed on as
                // the selected code.
                var coderefYN = coderegs.FirstOrDefault();
                var code1 = coderefYN == null ? 0 : coderefYN.CodeIdentifier;
                ((RegCodeYesNoControlViewModel)model).SetSelectedCode(code1);
            }

            if (model is RegCodeControlViewModel)
            {
                // All matching code registrations are passed on, including an empty list when none
                // exist.
                var codeList = data.CodeRegStructures
                    .Where(x => x.RegDefinitionIdentifier == model.Identifier).ToList();
                ((RegCodeControlViewModel)model).SetValues(codeList);
            }

            if (model is RegTxtControlViewModel)
            {
                var txt = (RegTxtControlViewModel)model;
                // Same pattern as the numeric block: one child per saved text, and existing
                // children are kept when nothing matches.
                var texts = data.TextRegStructures
                    .Where(x => x.RegDefinitionIdentifier == model.Identifier)
                    .Select(s =>
                    {
                        var oneTxt = (OneTxtControlViewModel)txt.CreateChild();
                        oneTxt.Value = s.ValueText;
                        oneTxt.IsEditable = model.IsEditable;
                        return oneTxt;
                    }).ToList();

                if (texts.Count > 0)
                    txt.Children = new System.Collections.ObjectModel.ObservableCollection<RegControlViewModelBase>(
                        texts);
            }

            if (model is Reg16PointControlViewModel)
            {
                // Sorted by SortOrder so the selected list keeps the stored sequence; for example
                // SortOrder 2, 0, 1 is shown as 0, 1, 2.
                var reg16PointSpecies =
                    data.Species16PointsRegStructures.Where(x => x.RegDefinitionIdentifier == model.Identifier)
                        .OrderBy(x => x.SortOrder).ToList();

                // Each entry wraps the species fetched from the repository and copies its stored
                // flags, registration id and points.
                if (reg16PointSpecies.Count > 0)
                {
                    ((Reg16PointControlViewModel) model).SelectedList = new System.Collections.ObjectModel.ObservableCollection
                        <Reg16PointSpecies>(
                        reg16PointSpecies.Select(
                            x => new Reg16PointSpecies(SpeciesRepository.GetBy(x.SpeciesIdentifier))
                            {
                                TemporaryIncompleted = x.TemporaryIncompleted,
                                RegIdentifier = x.RegIdentifier,
                                Points = x.AllPoints
                            }));
                }
            }

            if (model is RegOldSpeciesControlViewModel)
            {
                var spgs =
                    data.SpeciesRegStructures.Where(x => x.RegDefinitionIdentifier == model.Identifier).ToList();

                if (spgs.Count > 0)
                {
                    // Registrations whose species the repository cannot find are dropped here, so
                    // ToOldSpeciesView only receives ones that have a species.
                    List<OldSpeciesView> os = spgs.Where(d => SpeciesRepository.GetBy(d.SpeciesIdentifier) != null)
                        .Select(ToOldSpeciesView)
                        .ToList();

                    var regOldSpecies = (RegOldSpeciesControlViewModel)model;

                    // Each view takes the control's frequency visibility flags and no-species
                    // rules, so every row follows the same settings as its control.
                    foreach (var oldSpeciesView in os)
                    {
                        oldSpeciesView.IsFrequencyNumberVisible = regOldSpecies.IsFrequencyNumberVisible;
                        oldSpeciesView.IsFrequencyCodeVisible = regOldSpecies.IsFrequencyCodeVisible;
                        oldSpeciesView.RuleNoSpeciesNumber = regOldSpecies.RuleNoSpeciesNumber;
                        oldSpeciesView.RuleNoSpeciesKode = regOldSpecies.RuleNoSpeciesKode;
                    }

                    ((RegOldSpeciesControlViewModel)model).SelectedOldSpecies =
                        new System.Collections.ObjectModel.ObservableCollection<OldSpeciesView>(os);
                }
            }

            if (model is RegSingleOldSpeciesControlViewModel)
            {
                var spgs =
                    data.SpeciesRegStructures.Where(x => x.RegDefinitionIdentifier == model.Identifier).ToList();

                if (spgs.Count > 0)
                {
                    // Only the first registration with a known species is used, even when several
                    // match.
                    var os = spgs.Where(d => SpeciesRepository.GetBy(d.SpeciesIdentifier) != null)
                        .Select(ToOldSpeciesView)
                        .FirstOrDefault();

                    ((RegSingleOldSpeciesControlViewModel)model).SelectedOldSpecies = os;
                    // SelectedOldSpecies is assigned even when it is null, so a control whose
                    // matching species are all unknown ends up with nothing selected.
                    if (os != null)
                    {
                        var hyppighed = os.Hyppighed;
                        ((RegSingleOldSpeciesControlViewModel)model).Hyppighed = hyppighed;

                        // Each code is looked up only when its field is visible; a stored code
                        // with no matching Id in its list gives a null selection.
                        if (((RegSingleOldSpeciesControlViewModel)model).IsFrequencyCodeVisible)
                        {
                            ((RegSingleOldSpeciesControlViewModel)model).SelectedFrequencyCode =
                                ((RegSingleOldSpeciesControlViewModel)model).FrequencyCodeList.FirstOrDefault(
                                    x => x.Id == os.FrequencyCode);
                        }


                        if (((RegSingleOldSpeciesControlViewModel)model).IsArealVisible)
                        {
                            ((RegSingleOldSpeciesControlViewModel)model).SelectedArealCode =
                                ((RegSingleOldSpeciesControlViewModel)model).ArealCodeList.FirstOrDefault(
                                    x => x.Id == os.ArealCode);
                        }
                        
                        if (((RegSingleOldSpeciesControlViewModel)model).IsRegtypeVisible)
                        {
                            ((RegSingleOldSpeciesControlViewModel)model).SelectedRegtype =
                                ((RegSingleOldSpeciesControlViewModel)model).RegTypeCodeList.FirstOrDefault(
                                    x => x.Id == os.RegtypeCode);
                        }

                    }
                }
            }

            if (model is RegNatTypeControlViewModel)
            {
                var natype = (RegNatTypeControlViewModel) model;
                // Each stored habitat becomes a child holding its cover percentage and selected
                // nature type, plus the model's current edit flag.
                var nats = data.NatTypeRegStructures
                    .Where(x => x.RegDefinitionIdentifier == model.Identifier)
                    .Select(s =>
                    {
                        var onenat = (OneNatTypeControlViewModel) natype.CreateChild();
                        onenat.IsEditable = model.IsEditable;
                        onenat.Percentage = s.HabitatsPercentageOfCover;
                        onenat.SetSelectedItem(s.NaturTypeIdentifier);
                        return onenat;
                    }).ToList();

                // As with numbers and texts, existing children are kept when no nature-type
                // registration matches.
                if (nats.Count > 0)
                    natype.Children =
                        new System.Collections.ObjectModel.ObservableCollection<RegControlViewModelBase>(nats);
            }

            return model;
        }

        /// <summary>
        /// Builds a lighter species view: species id and display name, registration id, reg type
        /// code and name, and the incomplete flag.
        /// </summary>
        private static SpeciesView ToView(SpeciesRegStructure srg)
        {
            var species = SpeciesRepository.GetBy(srg.SpeciesIdentifier);
            var regtypeName = "";

            // The reg type name is looked up only for a positive identifier; null, zero or
            // negative values, or a code the repository lacks, leave the name empty.
            if (srg.SpeciesRegTypeIdentifier.HasValue)
            {
                if (srg.SpeciesRegTypeIdentifier.Value > 0)
                {
                    var regtypeStructure = CodeRepository.GetBy(srg.SpeciesRegTypeIdentifier.Value);
                    regtypeName = regtypeStructure == null ? "" : regtypeStructure.Name;
                }
            }

            return new SpeciesView
            {
                Identifier = species.Id,
                RegIdentifier = srg.RegIdentifier,
                Name = species.ToDisplayName(),
                RegtypeCode = srg.SpeciesRegTypeIdentifier,
                RegtypeName = regtypeName,
                TemporaryIncompleted = srg.TemporaryIncompleted
            };

        }
        /// <summary>
        /// Builds the row view for a species registration, resolving the reg type, frequency and
        /// area codes to names through the code repository.
        /// </summary>
        private static OldSpeciesView ToOldSpeciesView(SpeciesRegStructure d)
        {
            var species = SpeciesRepository.GetBy(d.SpeciesIdentifier);
            var regtypeName = "";

            // Reg type name is resolved only for a positive identifier that the code repository
            // finds; otherwise it stays empty.
            if (d.SpeciesRegTypeIdentifier != null
                && d.SpeciesRegTypeIdentifier > 0)
            {
                var regtypeStructure =
                    CodeRepository.GetBy(d.SpeciesRegTypeIdentifier.Value);
                
                if (regtypeStructure != null)
                {
                    regtypeName = regtypeStructure.Name;
                }
            }

            // A null frequency code becomes 0, and 0 skips the lookup, so the name is empty. A
            // non-zero code the repository lacks also gives an empty name.
            var frequencyCode = d.FrequencyCode == null ? 0 : d.FrequencyCode.Value;
            var frequencyName = (frequencyCode != 0) ? CodeRepository.GetBy(frequencyCode)?.Name ?? "" : "";
            
            // Area codes follow the same rule as frequency codes: null or 0 gives an empty name
            // without a lookup.
            var arealCode = d.AreaCodeIdentifier == null ? 0 : d.AreaCodeIdentifier.Value;
            var arealName = (arealCode != 0) ? CodeRepository.GetBy(arealCode)?.Name ?? "" : "";

            // The view keeps the raw nullable codes, not the 0 substitutes used for the name
            // lookups.
            return new OldSpeciesView
            {
                FrequencyCode = d.FrequencyCode,
                FrequencyName = frequencyName,
                ArealCode = d.AreaCodeIdentifier,
                ArealName = arealName,
                Identifier = d.SpeciesIdentifier,
                Name = species.ToDisplayName(),
                RegtypeCode = d.SpeciesRegTypeIdentifier,
                RegtypeName = regtypeName,
                TemporaryIncompleted = d.TemporaryIncompleted,
                RegIdentifier = d.RegIdentifier,
                Hyppighed = d.FrequencyOfMeasure,
                HyppighedStr = d.FrequencyOfMeasure == null ? null : d.FrequencyOfMeasure.Value.ToString()
            };

        }


        
    }
}
