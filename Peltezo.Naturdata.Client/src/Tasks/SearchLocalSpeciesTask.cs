/*
 * Wraps a caller's search action as a titled task so it can run like the other tasks; what is
 * searched and where the results go is up to the action.
 */
using System;
using Peltezo.Naturdata.Domain.Tasks;

namespace Peltezo.Naturdata.Client.Tasks
{
    public class SearchLocalSpeciesTask : TaskBase
    {
        private readonly Action _search;

        public SearchLocalSpeciesTask(Action search)
            : base(Logger.Current, null)
        {
            if (search == null) throw new ArgumentNullException("search");
            _search = search;
        }

        public override string Title { get { return "Søger arter"; } }

        protected override void ExecuteTask()
        {
            _search();
        }
    }
}
