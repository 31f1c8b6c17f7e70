using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.Domain.Impl
{
    public class ActivityStatusChecker
    {
        private readonly ICurrentUser _currentUser;
        private readonly IStatusRepository _statusRepo;

        public ActivityStatusChecker(ICurrentUser currentUser, IStatusRepository statusRepo)
        {
            _currentUser = currentUser;
            _statusRepo = statusRepo;
        }

        public bool IsEditable(ActivityStructure activity)
        {

            var actStatus = _statusRepo.GetBy(activity.StatusCode);
            if (actStatus == null)
                return true;

            var user = _currentUser.GetMetadata();

            return actStatus.IsEditable && // status should be editable
                   activity.AuthorityId != 0 && // activities without authority can't be edited
                   user.MunicipalityID == activity.AuthorityId; // since this is offline maintenance we can't change activities without same authority  
        }

        public bool HasRequiredData(ActivityStructure activity)
        {
            var statusCode = activity.StatusCode;
            if (statusCode == 0)
                statusCode = ConstantProvider.StartActionRole.FromStatusID; // If Status is 0 then it's a new report and therefore use the Post start fromStatus to determine HasRequiredData

            var actStatus = _statusRepo.GetBy(statusCode);
            return actStatus == null || actStatus.HasRequiredData;
        }
    }
}
