/*
 * User identity records, small result and history records, and location transfer shapes.
 * UserMetadata and CurrentUser describe a user in overlapping fields; only UserMetadata computes a
 * display name and initializes its Roles list. ReceiptStructure formats itself as text, and IdText
 * offers a zeroed default. A ConfigurationSection subclass and a two-member status enum close the
 * file.
 */
using System;
using System.Collections.Generic;
using System.Configuration;

namespace Peltezo.Naturdata.Domain
{
    public class UserMetadata
    {
        public string CommonName { get; set; }
        public string CvrNumber { get; set; }
        public int SamlId { get; set; }
        public string Mail { get; set; }
        public int MunicipalityID { get; set; }
        public string MunicipalityName { get; set; }
        public List<string> Roles { get; set; } = new List<string>();
        public string Path { get; set; }
        public string UniqueAccountKey { get; set; }

        /// <summary>
        /// Example: CommonName "A. User" with MunicipalityName "Northtown" gives "A. User
        /// (Northtown)". With a null or empty MunicipalityName it returns CommonName unchanged,
        /// which may itself be null.
        /// </summary>
        public string NameInMunicipality
        {
            get { return string.IsNullOrEmpty(MunicipalityName) ? CommonName : CommonName + " (" + MunicipalityName + ")"; }
        }
    }

    public class CurrentUser
    {
        public string Uid { get; set; }
        public string UniqueKey { get; set; }
        public string CommonName { get; set; }
        public string Upn { get; set; }
        public string Mail { get; set; }
        public string Cvr { get; set; }
        public int SamlId { get; set; }
        public int MunicipalityID { get; set; }
        public string MunicipalityName { get; set; }
        public string UserCompany { get; set; }
        /// <summary>
        /// Roles and Claims have no initializer and stay null until set, unlike UserMetadata.Roles.
        /// </summary>
        public List<string> Roles { get; set; }
        public List<UserClaim> Claims { get; set; }
    }

    public class UserClaim
    {
        public string Type { get; set; }
        public string Value { get; set; }
    }

    public class IdText
    {
        public int Id { get; set; }
        public string Text { get; set; }

        /// <summary>
        /// Builds a new instance on each call, so changing one returned object does not affect
        /// later ones.
        /// </summary>
        public static IdText Empty()
        {
            return new IdText { Id = 0, Text = string.Empty };
        }
    }

    public class ReceiptStructure
    {
        public int ResultCode { get; set; }
        public string ResultReason { get; set; }
        public string ResultDetail { get; set; }
        public string ExecutionTime { get; set; }

        /// <summary>
        /// Example: ResultCode 1, ResultReason "Saved" and ResultDetail "3 rows" give "1 Saved: 3
        /// rows"; with a null or empty detail the result is "1 Saved", with no colon.
        /// </summary>
        public override string ToString()
        {
            return ResultCode + " " + ResultReason + (string.IsNullOrEmpty(ResultDetail) ? string.Empty : ": " + ResultDetail);
        }
    }

    public class ActivityCommitHistory
    {
        public Guid Id { get; set; }
        public Guid ActivityLocalId { get; set; }
        public int ActivityId { get; set; }
        public DateTime CommittedAt { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class ActivityRevisionDto
    {
        public DateTime ChangedAt { get; set; }
        public string SubActivityName { get; set; }
        public string Field { get; set; }
    }

    /// <summary>
    /// ObjectId, ActivityId, ProgramId and UpdatedAt are nullable here, unlike LocationStructure,
    /// where ObjectId is a non-null Guid; the two main-area references are independent and may be
    /// null.
    /// </summary>
    public class LocationDto
    {
        public int Id { get; set; }
        public Guid? ObjectId { get; set; }
        public string Name { get; set; }
        public string ShapeWkt { get; set; }
        public int SRId { get; set; }
        public int GeomType { get; set; }
        public LocationMainAreaDto GroupingMainArea { get; set; }
        public LocationMainAreaDto TemplateMainArea { get; set; }
        public int? ActivityId { get; set; }
        public int? ProgramId { get; set; }
        public DateTime? UpdatedAt { get; set; }
    }

    public class LocationMainAreaDto
    {
        public int MainAreaId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Declares no properties, so it reads only what the ConfigurationSection base handles.
    /// </summary>
    public class PartnerorganisationerConfigurationSection : ConfigurationSection
    {
    }

    /// <summary>
    /// Only two members are named; casting any other int gives an unnamed enum value rather than an
    /// error.
    /// </summary>
    public enum ActivityStatus
    {
        Draft = 20,
        Reopened = 50
    }
}
