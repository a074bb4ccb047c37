// The engine stand-in keeps one world in static state, so tests run one at a time.
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
