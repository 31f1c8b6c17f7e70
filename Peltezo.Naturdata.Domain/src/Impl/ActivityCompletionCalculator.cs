/*
 * Checks whether an activity and its sub-activities hold the data their definitions require, and
 * records the gaps on a CompletionCalculationResult. CalculateActivityCompletion checks the
 * activity's location and purpose. CalculateSubActivityCompletion walks a sub-activity
 * definition's reg definitions, skips those that are non-editable, hidden by a visible-by-value
 * rule or optional, and checks that the required registrations are present and filled in.
 * ValidateReferencedFieldsOfSubActivitiesAreChosen checks that each sub-activity definition with a
 * visibility reference has its referenced NatTypReg present. Null arguments and a definition that
 * does not match throw; missing content becomes error messages, and only failed sub-activity
 * locations set Result to false directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain.Domain;
using Peltezo.Naturdata.Domain.Domain.Location;
using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.Domain.Impl
{
    public class ActivityCompletionCalculator : IActivityCompletionCalculator
    {
        /// <summary>
        /// Validates the arguments first, then adds one error message for each gap it finds: a
        /// location that is missing or incomplete, and a missing PurposeId.
        /// </summary>
        public void CalculateActivityCompletion(Activity activity,
            ActivityDefinitionStructure activityDefinition,
            IVisibleByValueRepository vbvRepository,
            CompletionCalculationResult completionCalculationResult)
        {
            if (activity == null)
            {
                throw new ArgumentNullException("activity");
            }

            if (activityDefinition == null)
            {
                throw new ArgumentNullException("activityDefinition");
            }

            if (vbvRepository == null)
            {
                throw new ArgumentNullException("vbvRepository");
            }

            if (completionCalculationResult == null)
            {
                throw new ArgumentNullException("completionCalculationResult");
            }

            // The definition must belong to the same program as the activity. A mismatch throws
            // ArgumentException instead of being recorded as a message.
            if (activity.ProgramCodeIdentifier != activityDefinition.ProgramIdentifier)
            {
                throw new ArgumentException("Wrong activityDefinition");
            }

            // The null test comes first so that CheckLocationAsCompleted never receives null; both
            // cases produce the same single message.
            if (activity.Location == null || !CheckLocationAsCompleted(activity.Location))
            {
                completionCalculationResult.AddErrorMessage("Activity's location is missing or incomplete.");
            }

            if (!activity.PurposeId.HasValue)
            {
                completionCalculationResult.AddErrorMessage("Activity's stamdata is incomplete.");
            }
        }

        /// <summary>
        /// Parses a criteria string such as "3,7;12" into [3, 7, 12]. Blank input gives an empty
        /// list, and the empty entries left by doubled separators are dropped. A non-numeric entry
        /// makes int.Parse throw FormatException.
        /// </summary>
        private static List<int> Convert(string criteria)
        {
            if (String.IsNullOrWhiteSpace(criteria))
            {
                return new List<int>();
            }
            return
                criteria.Split(new[] { ",", ";" }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(int.Parse)
                    .ToList();
        }

        /// <summary>
        /// A rule with Visible true shows its target only when the selected code is listed in
        /// Kriterie. With Visible false the test is inverted, so a listed code hides the target.
        /// Example: with Kriterie "3,7" and selectedCode 7, a visible rule returns true and a
        /// hidden rule returns false.
        /// </summary>
        private static bool IsVisibleByRule(VisibleByValueStructure vbv, int selectedCode)
        {
            var kriterie = Convert(vbv.Kriterie);
            if (!vbv.Visible)
            {
                return !kriterie.Contains(selectedCode);
            }
            return kriterie.Contains(selectedCode);
        }

        /// <summary>
        /// Checks one sub-activity against its definition. The whole activity is passed in because
        /// visibility triggers can sit on any of its sub-activities. A location failure sets Result
        /// to false and returns at once, skipping every registration check. Registration gaps are
        /// added as messages and the loop carries on.
        /// </summary>
        public void CalculateSubActivityCompletion(Activity activity, SubActivity subActivity,
            SubActivityDefinitionStructure subActivityDefinition, IVisibleByValueRepository vbvRepository,
            CompletionCalculationResult completionCalculationResult)
        {
            if (activity == null)
            {
                throw new ArgumentNullException("activity");
            }

            if (subActivity == null)
            {
                throw new ArgumentNullException("subActivity");
            }

            if (subActivityDefinition == null)
            {
                throw new ArgumentNullException("subActivityDefinition");
            }

            if (completionCalculationResult == null)
            {
                throw new ArgumentNullException("completionCalculationResult");
            }

            // This comparison runs before the vbvRepository null check. A mismatched definition
            // with a null repository therefore throws ArgumentException, not
            // ArgumentNullException.
            if (subActivity.SubActivityDefinitionIdentifier != subActivityDefinition.Id)
            {
                throw new ArgumentException("Wrong subActivityDefinition");
            }

            if (vbvRepository == null)
            {
                throw new ArgumentNullException("vbvRepository");
            }

            // Location rules apply only to geographically located definitions. A missing or
            // incomplete location fails when the location is required, and also when it is
            // optional but IsIgnoreLocationRequired is not set. Only an optional location with the
            // ignore flag set lets this check pass.
            if (subActivityDefinition.GeographicallyLocatedIndicator)
            {
                if (subActivity.Location == null)
                {
                    if (subActivityDefinition.IsLocationRequired)
                    {
                        completionCalculationResult.Result = false;
                        return;
                    }
                    if (!subActivityDefinition.IsLocationRequired && !subActivity.IsIgnoreLocationRequired)
                    {
                        completionCalculationResult.Result = false;
                        return;
                    }
                }
                // Null was handled above, so this block only tests for an incomplete location,
                // using the same required/ignore rule.
                if (subActivity.Location != null && !CheckLocationAsCompleted(subActivity.Location))
                {
                    if (subActivityDefinition.IsLocationRequired)
                    {
                        completionCalculationResult.Result = false;
                        return;
                    }
                    if (!subActivityDefinition.IsLocationRequired && !subActivity.IsIgnoreLocationRequired)
                    {
                        completionCalculationResult.Result = false;
                        return;
                    }
                }
            }

            // A reg def gives no error when it is non-editable, hidden by its visible-by-value
            // rule, or optional; each of these leads to a continue below.
            foreach (var regDef in subActivityDefinition.RegDefinitionStructures)
            {
                if (regDef.IsNonEditable)
                {
                    continue;
                }
                // A VBVID of 0 means the reg def has no visibility rule. An id the repository
                // cannot resolve is treated the same way, so the reg def is checked normally.
                if (regDef.VBVID != 0)
                {
                    VisibleByValueStructure regDefThatTrigger = vbvRepository.GetBy(regDef.VBVID);
                    if (regDefThatTrigger != null)
                    {
                        // The trigger is looked up across all sub-activities of the activity,
                        // taking the first NatTypReg for the rule's reg def. If one exists and its
                        // nature type fails the rule, the reg def is hidden and skipped.
                        var natTypRegForTriggersOnActivity = activity.SubActivities.SelectMany(x => x.NatTypRegs).FirstOrDefault(x => x.RegDefinitionIdentifier == regDefThatTrigger.RegDefinitionId);
                        if (natTypRegForTriggersOnActivity != null && !IsVisibleByRule(regDefThatTrigger, natTypRegForTriggersOnActivity.NaturTypeIdentifier))
                        {
                            continue;
                        }

                        var codeRegForTriggersOnActivity = activity.SubActivities.SelectMany(x => x.CodeRegs).FirstOrDefault(x => x.RegDefinitionIdentifier == regDefThatTrigger.RegDefinitionId);
                        if (codeRegForTriggersOnActivity != null && !IsVisibleByRule(regDefThatTrigger, codeRegForTriggersOnActivity.CodeIdentifier))
                        {
                            continue;
                        }

                        var speciesRegForTriggersOnActivity = activity.SubActivities.SelectMany(x => x.SpeciesRegs).FirstOrDefault(x => x.RegDefinitionIdentifier == regDefThatTrigger.RegDefinitionId);
                        // For species regs the compared code is FrequencyCode, falling back to
                        // AreaCodeIdentifier and then 0. Example: a null FrequencyCode with
                        // AreaCodeIdentifier 5 compares 5.
                        var kodeLabelExistsOnSpeciesReg = speciesRegForTriggersOnActivity?.FrequencyCode ?? speciesRegForTriggersOnActivity?.AreaCodeIdentifier ?? 0;
                        if (speciesRegForTriggersOnActivity != null && !IsVisibleByRule(regDefThatTrigger, kodeLabelExistsOnSpeciesReg))
                        {
                            continue;
                        }

                        // Numeric regs also need their trigger to pass inside this sub-activity.
                        // The reg def is skipped unless this sub-activity has a code reg or
                        // species reg for the trigger whose value passes the rule; NatTypRegs are
                        // not looked at in this second test.
                        if (regDef.RegTypeCode == RegType.NumReg)
                        {
                            codeRegForTriggersOnActivity = subActivity.CodeRegs.FirstOrDefault(x => x.RegDefinitionIdentifier == regDefThatTrigger.RegDefinitionId);
                            speciesRegForTriggersOnActivity = subActivity.SpeciesRegs.FirstOrDefault(x => x.RegDefinitionIdentifier == regDefThatTrigger.RegDefinitionId);
                            kodeLabelExistsOnSpeciesReg = speciesRegForTriggersOnActivity?.FrequencyCode ?? speciesRegForTriggersOnActivity?.AreaCodeIdentifier ?? 0;
                            if ((codeRegForTriggersOnActivity == null || !IsVisibleByRule(regDefThatTrigger, codeRegForTriggersOnActivity.CodeIdentifier)) && (speciesRegForTriggersOnActivity == null || !IsVisibleByRule(regDefThatTrigger, kodeLabelExistsOnSpeciesReg)))
                            {
                                continue;
                            }
                        }
                    }
                }
                // Optional is checked only after the visibility rule; either one on its own is
                // enough to skip the reg def.
                if (regDef.OptionalIndicator)
                {
                    continue;
                }
                switch (regDef.RegTypeCode)
                {
                    case RegType.NumReg:
                        // A numeric reg only has to exist for the reg def; its value is not
                        // checked.
                        if (!subActivity.NumRegs.Any(numreg => numreg.RegDefinitionIdentifier == regDef.Identifier))
                        {
                            AddMissingRegError(completionCalculationResult, RegType.NumReg, regDef.Identifier);
                        }
                        break;
                    case RegType.KodeReg:
                        // Code regs and nature-type regs count only when their identifier is above
                        // 0, and text regs only when their text is non-empty.
                        if (!subActivity.CodeRegs.Any(codeReg => codeReg.RegDefinitionIdentifier == regDef.Identifier && codeReg.CodeIdentifier > 0))
                        {
                            AddMissingRegError(completionCalculationResult, RegType.KodeReg, regDef.Identifier);
                        }
                        break;
                    case RegType.TxtReg:
                        if (!subActivity.TextRegs.Any(textReg => textReg.RegDefinitionIdentifier == regDef.Identifier && !string.IsNullOrEmpty(textReg.ValueText)))
                        {
                            AddMissingRegError(completionCalculationResult, RegType.TxtReg, regDef.Identifier);
                        }
                        break;
                    case RegType.ArtReg:
                        // For multi-entry species reg defs, any entry marked as locally incomplete
                        // is reported. Pinpoint defs check Species16PointsRegs and the others
                        // check SpeciesRegs, across all entries of the sub-activity, not only
                        // those of this reg def.
                        if(regDef.MultiIndicator)
                        {
                            if(regDef.IsPinpoint.HasValue && regDef.IsPinpoint.Value)
                            {
                                if (subActivity.Species16PointsRegs.Any(x => x.TemporaryIncompleted))
                                {
                                    completionCalculationResult.AddErrorMessage(string.Format("ArtReg (Pinpoint) {0} has entries marked as incompleted locally", regDef.Identifier));
                                }
                            }
                            else if (subActivity.SpeciesRegs.Any(r => r.TemporaryIncompleted))
                            {
                                completionCalculationResult.AddErrorMessage(string.Format("ArtReg {0} has entries marked as incompleted locally", regDef.Identifier));
                            }
                        }
                        // Any species reg in the sub-activity satisfies this check, even one that
                        // belongs to another reg def.
                        if (!subActivity.SpeciesRegs.Any())
                        {
                            completionCalculationResult.AddErrorMessage(string.Format("ArtReg {0} has entries marked as incompleted locally when SpeciesRegs required", regDef.Identifier));
                        }
                        // When the definition has a species frequency list, each of this reg def's
                        // species regs needs a FrequencyCode. A reg def with no species regs
                        // passes this check.
                        if (regDef.SpeciesFrequencyListCode > 0)
                        {
                            if (subActivity.SpeciesRegs.Any(p => p.RegDefinitionIdentifier == regDef.Identifier && !p.FrequencyCode.HasValue))
                            {
                                completionCalculationResult.AddErrorMessage(string.Format("ArtReg {0} has entries marked as incompleted locally when FrequencyCode required", regDef.Identifier));
                            }
                        }
                        // GetValueOrDefault treats a null IsFrequency as false, so the
                        // FrequencyOfMeasure check runs only when it is explicitly true.
                        if (regDef.IsFrequency.GetValueOrDefault() == true)
                        {
                            if (subActivity.SpeciesRegs.Any(p => p.RegDefinitionIdentifier == regDef.Identifier && !p.FrequencyOfMeasure.HasValue))
                            {
                                completionCalculationResult.AddErrorMessage(string.Format("ArtReg {0} has entries marked as incompleted locally where FrequencyOfMeasure required", regDef.Identifier));
                            }
                        }
                        break;
                    case RegType.NatTypReg:
                        if (!subActivity.NatTypRegs.Any(natTypReg => natTypReg.RegDefinitionIdentifier == regDef.Identifier && natTypReg.NaturTypeIdentifier > 0))
                        {
                            AddMissingRegError(completionCalculationResult, RegType.NatTypReg, regDef.Identifier);
                        }
                        break;
                }
            }

            // Runs after the main loop and ignores the optional and visibility skips. For each
            // NatTypReg def that shows a percentage share, one message is added if any of its
            // nature-type regs has HabitatsPercentageOfCover of exactly 0.
            foreach (var regDef in subActivityDefinition.RegDefinitionStructures.Where(r => r.RegTypeCode == RegType.NatTypReg && !r.HidePctShareIndicator))
            {
                if (subActivity.NatTypRegs.Where(natTypReg => natTypReg.RegDefinitionIdentifier == regDef.Identifier).Any(natTypReg=> natTypReg.HabitatsPercentageOfCover == 0))
                {
                    completionCalculationResult.AddErrorMessage("Not all NatTypRegs of a reg def have HabitatsPercentageOfCover. RegDefId: " + regDef.Identifier);
                }
            }
        }

        /// <summary>
        /// Each sub-activity definition with a VBVID above 0 depends on the NatTypReg named by its
        /// visible-by-value rule. If no sub-activity of the activity has a NatTypReg for that reg
        /// def, a message is added. The rules are fetched in one batch by distinct id. The return
        /// value is always 0; findings are reported only through completionCalculationResult.
        /// </summary>
        public int ValidateReferencedFieldsOfSubActivitiesAreChosen(Activity activity, ActivityDefinitionStructure activityDefinition, IVisibleByValueRepository vbvRepository, CompletionCalculationResult completionCalculationResult)
        {
            if (activity == null)
            {
                throw new ArgumentNullException("activity");
            }

            if (activityDefinition == null)
            {
                throw new ArgumentNullException("activityDefinition");
            }

            if (vbvRepository == null)
            {
                throw new ArgumentNullException("vbvRepository");
            }

            if (completionCalculationResult == null)
            {
                throw new ArgumentNullException("completionCalculationResult");
            }

            if (activity.ProgramCodeIdentifier != activityDefinition.ProgramIdentifier)
            {
                throw new ArgumentException("Wrong activityDefinition");
            }

            List<SubActivityDefinitionStructure> referencerSubDefs =
                activityDefinition.SubActivityDefinitionStructures.Where(
                    subDef => subDef.VBVID > 0).ToList();
            List<int> referencerVbvIds = referencerSubDefs.Select(p => p.VBVID).Distinct().ToList();
            List<VisibleByValueStructure> referencerVbvs = vbvRepository.GetBy(referencerVbvIds);

            foreach (SubActivityDefinitionStructure refSubDef in referencerSubDefs)
            {
                // First throws InvalidOperationException if the batch returned no rule for this
                // VBVID.
                VisibleByValueStructure referencerVbv = referencerVbvs.First(vbv => vbv.VBVID == refSubDef.VBVID);
                if (FindRegByRegDef(activity, referencerVbv) == null)
                {
                    completionCalculationResult.AddErrorMessage("There is a sub activity whose referenced NatTypReg is not chosen. NatTypReg's Id: " + referencerVbv.RegDefinitionId);
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns the first NatTypReg across all sub-activities that belongs to the rule's reg
        /// def, or null if there is none.
        /// </summary>
        private static NatTypReg FindRegByRegDef(Activity activity, VisibleByValueStructure refedVbv)
        {
            return activity.SubActivities.SelectMany(sub => sub.NatTypRegs).
                    FirstOrDefault(
                        natTypReg => natTypReg.RegDefinitionIdentifier == refedVbv.RegDefinitionId);
        }

        private static void AddMissingRegError(CompletionCalculationResult completionCalculationResult, RegType regType, int regDefId)
        {
            // Concatenation uses the enum member name, giving for example "KodeReg for a required
            // reg def not found. RegDefId: 12".
            completionCalculationResult.AddErrorMessage(regType + " for a required reg def not found. RegDefId: " + regDefId);
        }

        /// <summary>
        /// A location counts as complete only when both its WKT shape and its name are non-empty;
        /// values made only of whitespace still pass.
        /// </summary>
        private static bool CheckLocationAsCompleted(Location location)
        {
            return !string.IsNullOrEmpty(location.ShapeWkt) && !string.IsNullOrEmpty(location.Name);
        }
    }
}
