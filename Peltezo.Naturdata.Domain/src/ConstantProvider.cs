namespace Peltezo.Naturdata.Domain
{
    public static class ConstantProvider
    {
        /// <summary>
        /// The workflow action a newly committed activity goes through: from the status of a new report (20) to submitted (30).
        /// </summary>
        public static readonly ActionRoleStructure StartActionRole = new ActionRoleStructure
        {
            ActionID = 1,
            FromStatusID = 20,
            ToStatusID = 30
        };
    }
}
