/*
 * Turns client view models into the activity and sub-activity structures built by the domain
 * layer. FromCoreData and BuildSubActivity create fresh instances, with every child list set to an
 * empty list. The With... extension methods then change that same instance and return it, so the
 * calls can be chained. AddRegControl is called once per registration control and appends that
 * control's values to the matching list of a sub-activity. The lists must already exist when it
 * runs, which BuildSubActivity ensures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Client.ViewModels;
using Peltezo.Naturdata.Domain;

namespace Peltezo.Naturdata.Client.Builders
{
	public static class ActivityBuilder
	{
		/// <summary>
		///     Build activity structure from core data.
		/// </summary>
		/// <param name="coreData">The activity core data.</param>
		public static ActivityStructure FromCoreData(ActivityCoreDataViewModel coreData)
		{
			// An explicit guard, so a null argument fails here with the parameter named and not
			// later inside the initializer.
			if (coreData == null)
			{
				throw new ArgumentNullException("coreData");
			}

			// A missing start date falls back to the current local time, while the end date stays
			// as given and may be null. ToList copies the selected inventors into a new list, so
			// later changes to the selection do not reach the structure. The sub-activity and
			// BSACS lists start empty, ready to be filled.
			return new ActivityStructure
			       	{
			       		StartDateTime = coreData.StartDate ?? DateTime.Now,
			       		EndDateTime = coreData.EndDate,
			       		JournalNumber = coreData.JournalId,
			       		NoteText = coreData.Note,
			       		PurposeId = coreData.SelectedPurposeId,
			       		InventorStructures = coreData.SelectedInventors.ToList(),
			       		SubActivityStructures = new List<SubActivityStructure>(),
			       		BSACSs = new List<ActivityBSACSStructure>()
			       	};

		}

		/// <summary>
		/// This sets only ProgramId, which WithProgram also writes. When both are chained,
		/// whichever runs later decides the value.
		/// </summary>
		public static ActivityStructure WithActivityDefinition(this ActivityStructure activity, ActivityDefinitionStructure activityDefinition)
		{

			activity.ProgramId = activityDefinition.ProgramIdentifier;
			return activity;
		}

		/// <summary>
		/// This changes the passed activity and returns that same instance, so it can be chained
		/// after FromCoreData.
		/// </summary>
		public static ActivityStructure WithProgram(this ActivityStructure activity, ProgramStructure program)
		{
			activity.ProgramName = program.Name;
			activity.ProgramId = program.Identifier;
			return activity;
		}

		public static ActivityStructure WithLocation(this ActivityStructure activity, LocationViewModel location)
		{
			// SourceId comes from the location view's ActivityId, not from the location data
			// itself.
			activity.Location = location.GetData();
			activity.SourceId = location.ActivityId;
			return activity;
		}

		public static ActivityStructure WithDocument(this ActivityStructure activity,List<DocumentStructure> documentList)
		{
			activity.DocumentStructures = documentList;
			return activity;
		}

		/// <summary>
		/// Every registration list starts empty rather than null, because AddRegControl calls Add
		/// and AddRange on them directly.
		/// </summary>
		public static SubActivityStructure BuildSubActivity(SubActivityViewModel viewModel)
		{
			return new SubActivityStructure
			{
				Identifier = viewModel.Identifier,
				Name = viewModel.Name,
				NoteText = viewModel.NoteText,
				SubActivityDefinitionIdentifier = viewModel.SubActivityDefinitionIdentifier,
				Id = viewModel.Id,
				IsIgnoreLocationRequired = viewModel.IsIgnoreLocationRequired,
				CodeRegStructures = new List<CodeRegStructure>(),
				NumRegStructures = new List<NumRegStructure>(),
				NatTypeRegStructures = new List<NatTypRegStructure>(),
				SpeciesRegStructures = new List<SpeciesRegStructure>(),
				TextRegStructures = new List<TextRegStructure>(),
				Species16PointsRegStructures = new List<Species16PointsRegStructure>(),
				BSACSs = new List<SubActivityBSACSStructure>(),
                Order = viewModel.Order
			};
		}

		public static SubActivityStructure WithLocationIfGeographicAndHasData(this SubActivityStructure subActivity, SubActivityViewModel viewModel)
		{
			// The location is attached only when the sub-activity is geographic and a location
			// view exists. Otherwise Location is left as it was.
			if (viewModel.GeographicallyLocatedIndicator && viewModel.LocationView != null)
			{
				subActivity.Location = viewModel.LocationView.GetData();

				// Reset location if not required and allowed to ignore:
				if (!viewModel.IsLocationRequired && viewModel.IsIgnoreLocationRequired)
				{
					// When the location may be ignored and is not required, the name and shape are
					// blanked. The view's image files are deleted, and the blanked location is
					// passed on to SubActivityBuilder.WithLocation together with the view's
					// activity status code.
					subActivity.Location.Name = string.Empty;
					subActivity.Location.ShapeWkt = string.Empty;
					viewModel.LocationView.GeometryView.DeleteImageFiles();
					SubActivityBuilder.WithLocation(viewModel, viewModel.SubActivityDefinition, subActivity.Location, viewModel.LocationView.ActivityStatusCode);
				}
			}

			return subActivity;
		}

		/// <summary>
		///     Add reg controls to subactivity
		/// </summary>
		public static void AddRegControl(this SubActivityStructure subActivity, RegControlViewModelBase reg)
		{
			// Dispatch goes by the exact runtime type name. A subclass or any unlisted control
			// type matches no case and adds nothing, without an error.
			switch (reg.GetType().Name)
			{
				case "RegOldSpeciesControlViewModel":
					var regOldSpecies = (RegOldSpeciesControlViewModel) reg;
					subActivity.SpeciesRegStructures.AddRange(regOldSpecies.SelectedValues());
					break;
				case "RegSingleOldSpeciesControlViewModel":
					var regSingleOldSpecies = (RegSingleOldSpeciesControlViewModel) reg;
					// Nothing is added when no species is selected.
					if (regSingleOldSpecies.SelectedOldSpecies != null)
					{
						subActivity.SpeciesRegStructures.Add(regSingleOldSpecies.GetSelectedValue());
					}
					break;
				case "RegNumControlViewModel":
					var regNum = (RegNumControlViewModel) reg;
					// Only children with a value are added, each under the parent control's
					// Identifier. For example, three children holding 2, null and 5 produce two
					// entries.
					subActivity.NumRegStructures.AddRange(regNum.Children.OfType<OneNumControlViewModel>()
						.Where(x => x.Value.HasValue).Select(x =>
						                                     new NumRegStructure
						                                     	{
						                                     		RegDefinitionIdentifier = regNum.Identifier,
																	Value = x.Value.Value
																}));
					break;
				case "RegCodeControlViewModel":
					var regCode = (RegCodeControlViewModel) reg;
					subActivity.CodeRegStructures.AddRange(regCode.SelectedValues());
					break;
				case "RegCodeYesNoControlViewModel":
					var regCodeYesNo = (RegCodeYesNoControlViewModel) reg;
					// A yes/no control always adds exactly one code entry, with no check for a
					// selection.
					subActivity.CodeRegStructures.Add(regCodeYesNo.SelectedValues);
					break;
				case "RegTxtControlViewModel":
					var text = (RegTxtControlViewModel) reg;
					// Unlike the numeric case, every text child is added, including those with an
					// empty or null value.
					subActivity.TextRegStructures.AddRange(text.Children.OfType<OneTxtControlViewModel>().Select(x =>
					                                                                                             new TextRegStructure
					                                                                                             	{
					                                                                                             		RegDefinitionIdentifier =
					                                                                                             			text.Identifier,
					                                                                                             		ValueText =
					                                                                                             			x.Value
					                                                                                             	}));
					break;
				case "RegNatTypeControlViewModel":
					var nature = (RegNatTypeControlViewModel) reg;
					// Children without a selected nature type are skipped. The cover percentage is
					// copied as it stands.
					subActivity.NatTypeRegStructures.AddRange(nature.Children.OfType<OneNatTypeControlViewModel>().Where(x => x.SelectedItem != null).Select(
						x => new NatTypRegStructure
						     	{
						     		RegDefinitionIdentifier = nature.Identifier,
						     		HabitatsPercentageOfCover = x.Percentage,
						     		NaturTypeIdentifier = x.SelectedItem.Id
						     	}));
					break;
				case "Reg16PointControlViewModel":
					var species = (Reg16PointControlViewModel) reg;
					subActivity.Species16PointsRegStructures.AddRange(species.SelectedValues);
					break;
			}
		}
	}
}
