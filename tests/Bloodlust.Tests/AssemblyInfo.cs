using Xunit;

// The mod keeps its state in statics, as the host runs one game at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
