using Xunit;

// The engine stand-in and the game's singletons are process-wide, as in the Unity player: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
