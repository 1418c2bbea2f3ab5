using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

[assembly: TestCollectionOrderer("Backend.Tests.NewWelteNex.ClientConfigFirstOrderer", "Backend.Tests")]

namespace Backend.Tests.NewWelteNex
{
    /// <summary>
    /// Runs the collection whose clients read their endpoints from the app.config first: under Mono,
    /// System.Web's HttpUtility (used by the Z and SolreniaNXT adapters) swaps the configuration
    /// system for the web one, after which no client endpoint is found in this process.
    /// </summary>
    public class ClientConfigFirstOrderer : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            return testCollections.OrderBy(c => c.DisplayName.EndsWith("RalderexServices") ? 0 : 1);
        }
    }
}
