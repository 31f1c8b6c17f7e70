using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts;
using Peltezo.Naturdata.Domain.ApiContracts.Observations;
using Xunit;

namespace Peltezo.Naturdata.Tests.Domain
{
    public class ConversionTests
    {
        /// <summary>
        /// Fills one reg of each kind and gives each reg its own server id (501–505), so the round
        /// trip can be checked field by field.
        /// </summary>
        private static ActivityStructure RichActivity()
        {
            var activity = ActivityWorld.NewActivity(7, 3);
            activity.Identifier = 4711;
            activity.EndDateTime = new DateTime(2026, 5, 2, 14, 30, 0);
            activity.JournalNumber = "J-1";
            activity.Location.Identifier = 77;
            activity.Location.ObjectId = Guid.NewGuid();
            activity.Location.MainAreas.Add(new LocationMainAreaStructure { MainAreaId = 5, Name = "Gruppe", UsageType = 1 });
            activity.Location.MainAreas.Add(new LocationMainAreaStructure { MainAreaId = 6, Name = "Skabelon", UsageType = 2 });
            var sub = activity.SubActivityStructures[0];
            sub.Identifier = 900;
            sub.NoteText = "note";
            sub.Location = new LocationStructure { Name = "Punkt", ShapeWkt = "POINT (1 2)", SRId = 25832, GeomType = 3 };
            sub.CodeRegStructures[0].RegIdentifier = 501;
            sub.NumRegStructures.Add(new NumRegStructure { RegDefinitionIdentifier = ActivityWorld.NumDef, RegIdentifier = 502, Value = 12.5 });
            sub.TextRegStructures.Add(new TextRegStructure { RegDefinitionIdentifier = ActivityWorld.TextDef, RegIdentifier = 503, ValueText = "tekst" });
            sub.NatTypeRegStructures.Add(new NatTypRegStructure { RegDefinitionIdentifier = ActivityWorld.NatDef, RegIdentifier = 504, NaturTypeIdentifier = 7140, HabitatsPercentageOfCover = 60 });
            sub.SpeciesRegStructures.Add(new SpeciesRegStructure { RegDefinitionIdentifier = ActivityWorld.SpeciesDef, RegIdentifier = 505, SpeciesIdentifier = 33, SpeciesRegTypeIdentifier = 2, FrequencyCode = 4, FrequencyOfMeasure = 2, AreaCodeIdentifier = 9 });
            return activity;
        }

        // what the server hands back for a stored activity: the request as sent, read as the detail contract
        private static ActivityDetailDto AsStored(UpsertActivityRequest request)
        {
            // Works only where the request and the detail contract share JSON property names;
            // anything the detail contract alone has comes back empty or default.
            var detail = JsonConvert.DeserializeObject<ActivityDetailDto>(JsonConvert.SerializeObject(request));
            // The stored activity gets no inventors, documents, children or BSACS entries.
            detail.Inventors = new List<InventorDto>();
            detail.Documents = new List<DocumentDto>();
            detail.Children = new List<HierarchyActivityDto>();
            detail.BSACSs = new List<ActivityBSACSDto>();
            return detail;
        }

        [Fact]
        public void CommittedActivity_ComesBackFromTheServerContractWithItsRegistrations()
        {
            var sent = RichActivity();
            var back = AsStored(sent.ToRequest()).ToDomain();

            Assert.Equal(sent.StartDateTime, back.StartDateTime);
            Assert.Equal(sent.EndDateTime, back.EndDateTime);
            Assert.Equal("J-1", back.JournalNumber);
            Assert.Equal(sent.LocalGUID, back.LocalGUID);
            Assert.Equal(77, back.Location.Identifier);
            Assert.Equal(sent.Location.ObjectId, back.Location.ObjectId);
            // Each main area is written as "UsageType:MainAreaId", so "1:5" is the group area and
            // "2:6" the template.
            Assert.Equal(new[] { "1:5", "2:6" }, back.Location.MainAreas.Select(m => m.UsageType + ":" + m.MainAreaId));

            var s = back.SubActivityStructures.Single();
            Assert.Equal(900, s.Identifier);
            Assert.Equal(ActivityWorld.SubDef, s.SubActivityDefinitionIdentifier);
            Assert.Equal("Punkt", s.Location.Name);
            // Codes 7 and 3 come back in the order they were sent.
            Assert.Equal(new[] { 7, 3 }, s.CodeRegStructures.Select(c => c.CodeIdentifier));
            Assert.Equal(501, s.CodeRegStructures[0].RegIdentifier);
            Assert.Equal(12.5, s.NumRegStructures.Single().Value);
            Assert.Equal("tekst", s.TextRegStructures.Single().ValueText);
            Assert.Equal(60, s.NatTypeRegStructures.Single().HabitatsPercentageOfCover);
            var sp = s.SpeciesRegStructures.Single();
            Assert.Equal(new object[] { 505, 33, 2, 4, 2, 9 }, new object[] { sp.RegIdentifier, sp.SpeciesIdentifier, sp.SpeciesRegTypeIdentifier, sp.FrequencyCode, sp.FrequencyOfMeasure, sp.AreaCodeIdentifier });
            // An ordinary species reg must not be rebuilt as a pinpoint registration.
            Assert.Empty(s.Species16PointsRegStructures);
        }

        [Fact]
        public void PinPointRegistration_TravelsAsOneSpeciesRegPerSelectedPoint_AndIsRebuiltAsSixteenPoints()
        {
            var activity = RichActivity();
            // Sixteen points with 3 and 16 selected; only point 3 carries an existing species reg
            // id (601).
            var points = Enumerable.Range(1, 16).Select(p => new RegPoint { Point = p, IsSelected = p == 3 || p == 16, ArtRegIdentifier = p == 3 ? 601 : 0 }).ToList();
            activity.SubActivityStructures[0].Species16PointsRegStructures.Add(
                new Species16PointsRegStructure(new SpeciesRegStructure { RegDefinitionIdentifier = ActivityWorld.PinDef, SpeciesIdentifier = 44 }, points) { SortOrder = 0 });

            var sent = activity.ToRequest().SubActivities.Single().SpeciesRegs;
            // Only the selected points are sent, each as its own species reg whose Pinpoint is the
            // point number.
            Assert.Equal(new int?[] { 3, 16 }, sent.Select(r => r.Pinpoint));

            var pin = AsStored(activity.ToRequest()).ToDomain().SubActivityStructures.Single().Species16PointsRegStructures.Single();
            Assert.Equal(44, pin.SpeciesIdentifier);
            Assert.Equal(16, pin.AllPoints.Count);
            Assert.Equal(new[] { 3, 16 }, pin.AllPoints.Where(p => p.IsSelected).Select(p => p.Point));
            Assert.Equal(601, pin.AllPoints.Single(p => p.Point == 3).ArtRegIdentifier);
        }

        [Fact]
        public void Reset_DropsTheServerIdsOfAnActivityTheServerNoLongerHas()
        {
            var request = RichActivity().ToRequest();
            // Reset clears the location, sub-activity and reg ids, so the request can be sent as
            // new.
            request.Reset();
            Assert.Equal(0, request.Location.Id);
            var sub = request.SubActivities.Single();
            Assert.Equal(0, sub.Id);
            Assert.All(sub.CodeRegs.Select(r => r.Id).Concat(sub.NumberRegs.Select(r => r.Id)).Concat(sub.SpeciesRegs.Select(r => r.Id)), id => Assert.Equal(0, id));
        }

        [Theory]
        [InlineData(true, null, "OK")]
        [InlineData(false, "Aktivitet findes ikke", "Aktivitet findes ikke")]
        public void ToReceipts_ReadsOkOnSuccessAndTheReasonOtherwise(bool success, string reason, string expected)
        {
            // Failure uses ReasonCode 503 with a reason message, while success leaves the message
            // null and expects "OK" in its place.
            var receipt = new ServiceResult<int> { Success = success, ReasonCode = success ? 0 : 503, ReasonMessage = reason, ErrorMessage = "detail", ExecutionTime = TimeSpan.FromSeconds(2) }
                .ToReceipts().Single();
            Assert.Equal(expected, receipt.ResultReason);
            Assert.Equal(success ? 0 : 503, receipt.ResultCode);
            Assert.Equal("detail", receipt.ResultDetail);
            // An execution time of two seconds becomes the string "2".
            Assert.Equal("2", receipt.ExecutionTime);
        }
    }
}
