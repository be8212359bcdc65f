using Xunit;

// The CMS's ServiceLocator is process-wide and a test host takes it when it starts: test
// collections run one after another so that no two live hosts share it at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
