/*
 * Numeric error codes that report the outcome of business operations, with explicit values grouped
 * loosely by hundreds: single digits for web server faults, 100s for activity registration
 * validation, 200s for status and field validation, then service, bookmark, lookup, location and
 * admin codes. Because every member has an explicit number, adding a member does not shift any
 * other value.
 */
namespace Peltezo.Naturdata.Domain.ApiContracts
{
    public enum BusinessErrorCode
    {
        /// <summary>
        /// Zero is the enum's default value, so an unset field of this type reads as Ok.
        /// </summary>
        Ok = 0,

        #region Web server and internal to web server exceptions
        FederationError = 1,
        UserRightsError = 2,
        DBError = 3,
        NotFoundError = 4,
        ValidationError = 5,
        SearchLimitExceededError = 6,
        SearchUserHasNoStatus = 7,
        #endregion

        NotImplemented = 99,

        #region Activity registration validation
        ValidationDaiLagError = 100,
        ValidationInventoerError = 101,
        ValidationDocumentError = 102,
        ValidationDelAktivitetDefinitionError = 103,
        ValidationMultiIndikatorError = 104,
        ValidationDelAktivitetLokalitetError = 105,
        ValidationRegTypeDefinitionError = 106,
        ValidationRegTypeDefinitionMultiIndikatorError = 107,
        ValidationRegTypeKodeError = 108,
        ValidationNumRegError = 109,
        ValidationKodeRegError = 110,
        ValidationTxtRegError = 111,
        ValidationNatureRegError = 112,
        ValidationArtRegError = 113,
        ValidationActivityChangedError = 114,
        /// <summary>
        /// 115 is not assigned, so the codes in this group are not contiguous.
        /// </summary>
        ValidationActivityConcurrencyError = 116,
        ValidationActivityPinpointError = 117,
        ValidationActivityPinpointNotSelected = 118,
        #endregion

        ValidationNewStatusNotAllowedError = 200,
        ValidationNewStatusNotAcceptStatusError = 201,
        ValidationNewStatusNotRejectStatusError = 202,

        ValidationRegExprError = 203,

        ValidationMinMaalError = 204,
        ValidationMaxMaalError = 205,

        ValidationRegistrationDoesNotExistError = 206,

        ValidationLocationShapeError = 207,

        BSACSError = 300,

        ServiceAgentError = 400,
        UpdateActivityDuplicated = 401,

        /// <summary>
        /// 402 is not assigned; 401 is followed directly by 403.
        /// </summary>
        DocumentNotFoundError = 403,

        ValidationBookmarkError = 500,
        ValidationBookmarkInvalidThemeError = 501,
        ValidationBookmarkRequiredFieldsError = 502,
        NotFoundActivity = 503,
        IllegalActionOnActivity = 504,
        NotFoundAction = 505,
        NotFoundStatus = 506,
        /// <summary>
        /// 604 and 605 are the only members in the 600 range.
        /// </summary>
        ValidationHyppighnedError = 604,
        CVRNotFound = 605,
        LocationNotFound = 700,

        MainAreaNotFound = 701,
        MainAreaValidationOnDelete = 702,

        ValidationAdminInventorError = 800,
    }
}
