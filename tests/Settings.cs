using Xunit;

// The engine stand-in is global state: no parallel runs.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
