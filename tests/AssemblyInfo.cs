using Xunit;

// The app keeps static state (favourites, rating, paging token), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
