using Xunit;

// The programs share one settings file in the program folder, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
