using Xunit;

// The tests share the Unity stand-in's one player loop, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
