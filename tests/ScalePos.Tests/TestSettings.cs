using Xunit;

// The parts keep static state (the Container, the settings file, the culture): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
